/*
 * Tests the services, mostly without the main window: the shipped projects offered for the region,
 * the order of sheet names, refusal to configure without the market division file, and one full
 * replay. The replay test writes a short recording and plays it through ReplayService. It then
 * checks the devices found, the display gadgets and the summary factors, and runs the Excel record
 * on the result. TestData.StartServices prepares the services, and the replay test unsubscribes
 * and closes the replay in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.XSSF.UserModel;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;
using Xunit;

namespace TalbeNia.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void ConfigurationOffersTheShippedProjectsOfTheCurrentRegionByCategory()
        {
            TestData.StartServices();

            List<ProjectCategory> categories = ServiceManager.ConfigService.Categories;

            // Keys are sorted before comparing, so the order of the configuration file does not
            // matter.
            Assert.Equal(new[] { "Category_Split", "Category_VRF" }, categories.Select(c => c.CategoryKey).OrderBy(k => k));
            ProjectCategory vrf = categories.Single(c => c.CategoryName == "VRF");
            Assert.Equal(new[] { "VRF_HR", "VRF_S" }, vrf.Projects.Select(p => p.Key).OrderBy(k => k));
            // A project key not offered for the current region gives null rather than an
            // exception.
            Assert.Null(ServiceManager.ConfigService.GetProjectByKey("VRF_KR"));
            Project standard = ServiceManager.ConfigService.GetProjectByKey("VRF_S");
            Assert.Equal("VRF Standard", standard.RegionalName);
            // Each project's protocol rule file must exist on disk.
            Assert.True(File.Exists(standard.ProtocolRulePath));
        }

        [Fact]
        public void SheetsSortOutdoorThenIndoorThenOtherTypesByNameThenModeChangeUnits()
        {
            // A worked case: outdoor units come first, then indoor units by number (2 before 12,
            // so not plain text order), then other types by name, and mode change units last.
            List<string> names = new List<string> { "Kit 3", "IndoorUnit 12", "ModeChangeUnit 1", "Ventilator 2", "OutdoorUnit 200", "IndoorUnit 2", "Kit 1" };

            names.Sort(new SheetCompare());

            Assert.Equal(new[] { "OutdoorUnit 200", "IndoorUnit 2", "IndoorUnit 12", "Kit 1", "Kit 3", "Ventilator 2", "ModeChangeUnit 1" }, names);
        }

        [Fact]
        public void MissingMarketDivisionFileStopsTheConfiguration()
        {
            string path = Application.StartupPath + "/Projects/MarketDivisionInfo.xml";
            // The file is moved aside and moved back in finally, even if the assert fails.
            File.Move(path, path + ".away");
            try
            {
                // The constructor refuses to build without the file, and its message names the
                // missing file.
                ApplicationException error = Assert.Throws<ApplicationException>(() => new ConfigurationService());
                Assert.Contains("MarketDivisionInfo.xml", error.Message);
            }
            finally
            {
                File.Move(path + ".away", path);
            }
        }

        [Fact]
        public void ReplayFillsTheDisplayTheDevicesAndTheReservedWordsThenTheExcelRecord()
        {
            TestData.StartServices();
            DateTime start = DateTime.Today.AddHours(8);
            string folder = TestData.NewFolder();
            // One outdoor frame from address 0xC8 (200), then indoor frames from 05, 01 and 05 at
            // 0.1-second steps.
            string path = TestData.WritePlainRecording(folder, "VRF_S", start, new[]
            {
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.Zero, TestData.Frame(0xC8, 0xFF, 0x20, 0x01, 28, 9, 80, 65, 58, 12, 0x05)),
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(0.1), TestData.IndoorFrame(0x05)),
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(0.2), TestData.IndoorFrame(0x01)),
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(0.3), TestData.IndoorFrame(0x05)),
            });
            bool finished = false;
            EventHandler<BoolEventArgs> onFinished = (s, e) => finished = true;
            ServiceManager.CommunicationService.ReplayFinished += onFinished;
            try
            {
                Assert.True(ServiceManager.ReplayService.Open(path));
                // Waits for both the end of the replay and three devices, since devices can still
                // be added after ReplayFinished.
                Assert.True(TestData.WaitUntil(() => finished && ServiceManager.DeviceUnitService.Devices.Count == 3));
                // Waits out the timeout so the last decoded values reach the display before they
                // are read.
                TestData.WaitUntil(() => false, 300);

                Assert.Equal("VRF_S", ServiceManager.CurrentProject.Key);
                Assert.Equal(new[] { 1, 5, 200 }, ServiceManager.DeviceUnitService.Devices.Keys.OrderBy(a => a));
                GadgetFrame[] frames = ServiceManager.DisplayService.Frames.Cast<GadgetFrame>().ToArray();
                ColumnTableGadget indoor = (ColumnTableGadget)frames[0].ChildGadgets[0];
                // Unit 05 sends twice but has one row: the table holds one row per unit, not per
                // frame.
                Assert.Equal(2, indoor.DataSource.Rows.Count);
                Assert.Equal("24℃", indoor.DataSource.Rows[0][3].ToString());
                Assert.Equal("2", indoor.DataSource.Rows[0][10].ToString());
                // The summary gadget is the first child of the third display frame. Its factors
                // are looked up by protocol ID.
                ImageGadget summary = (ImageGadget)frames[2].ChildGadgets[0];
                Func<string, string> factor = id => summary.FactorInfos.Cast<FactorInfo>().Single(f => f.ProtocolID == id).Value.ToString();
                Assert.Equal("2", factor("#IndoorUnit"));
                Assert.Equal("1", factor("#OutdoorUnit"));
                Assert.Equal("12", factor("#SUM_OCAP"));
                Assert.Equal("3", factor("#SUM_#COMM_SND_IndoorUnit"));

                BackupInfo info = new BackupInfo();
                info.BackupDirectory = folder;
                info.ModelName = "VRF Standard";
                ServiceManager.ExcelRecordService.Interval = 1;
                // With an interval of 1, the record writes a workbook soon after Start.
                ServiceManager.ExcelRecordService.Start(info);
                string[] workbooks = null;
                // The lambda saves the file list it found, so the matching list can be opened
                // after the wait.
                Assert.True(TestData.WaitUntil(() => (workbooks = Directory.GetFiles(folder, "*.xlsx", SearchOption.AllDirectories)).Length == 1));
                ServiceManager.ExcelRecordService.Stop();
                using (FileStream stream = File.OpenRead(workbooks[0]))
                {
                    XSSFWorkbook workbook = new XSSFWorkbook(stream);
                    // Sheets follow SheetCompare: the outdoor unit first, then indoor units by
                    // number.
                    Assert.Equal(new[] { "OutdoorUnit 200", "IndoorUnit 1", "IndoorUnit 5" },
                        Enumerable.Range(0, workbook.NumberOfSheets).Select(i => workbook.GetSheetName(i)));
                    Assert.Equal("24℃", workbook.GetSheet("IndoorUnit 5").GetRow(1).GetCell(3).StringCellValue);
                }
            }
            finally
            {
                ServiceManager.CommunicationService.ReplayFinished -= onFinished;
                ServiceManager.ReplayService.Close();
            }
        }
    }
}
