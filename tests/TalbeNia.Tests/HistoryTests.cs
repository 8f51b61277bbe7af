/*
 * Drives the history, report and result tools of the ribbon against a connected Units fixture and
 * checks what each one shows and writes. Each test opens Units in a using block, connects through
 * MonitoringTests.Connect or its own steps, and disconnects in finally so the next test starts
 * closed. App.Answering clicks through the dialogs with the given result and returns their texts,
 * which the tests match against LocalText strings. Files are checked by comparing the record
 * folder before and after, and dialogs and controllers are reached through private fields with
 * App.Field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using NPOI.XSSF.UserModel;
using TalbeNia.Controller;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.View;
using Xunit;

namespace TalbeNia.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// Lists every file under the record folder, subfolders included, so a test can take the
        /// set difference and find what a backup just wrote.
        /// </summary>
        private static string[] RecordFiles()
        {
            return Directory.GetFiles(ServiceManager.ConfigService.GetRecordFolderPath(), "*", SearchOption.AllDirectories);
        }

        private static ReportOutdoorData Outdoor
        {
            // Single throws unless the report data service holds exactly one outdoor unit, so each
            // use also checks that count.
            get { return ServiceManager.ReportDataService.ReportOutdoorData.Single(); }
        }

        [Fact]
        public void AbnormalDataBackupFillsTheFourErrorTablesAndWritesBothFiles()
        {
            using (new Units())
            {
                MonitoringTests.Connect();
                try
                {
                    // The snapshot is taken before the click, so files left by earlier runs are
                    // subtracted at the end.
                    string[] before = RecordFiles();
                    List<string> texts = App.Answering(DialogResult.OK, () =>
                    {
                        App.Click("Abnormal Data Backup");
                        // While the backup runs, the progress form shows and the main window is
                        // disabled. The wait ends once IsBackupRun clears, still inside Answering,
                        // so the completion dialog is answered.
                        Assert.True(((Form)App.Field(App.Ribbon, "_eepromPregressBar")).Visible);
                        Assert.False(App.Frame.Enabled);
                        Assert.True(TestData.WaitUntil(() => !ServiceManager.DeviceErrorHistoryService.IsBackupRun));
                    });

                    Assert.Contains(texts, t => t.Contains(LocalText.GetInstance().GetAppText("DlgEEPROMWriter_BackupCompleted")));
                    Assert.True(App.Frame.Enabled);
                    // Each error table ends with four rows, and row 0 of the first table is read
                    // as the newest entry.
                    Assert.All(ServiceManager.DeviceErrorHistoryService.ErrorDataTable, table => Assert.Equal(4, table.Rows.Count));
                    DataRow newest = ServiceManager.DeviceErrorHistoryService.ErrorDataTable[0].Rows[0];
                    Assert.Equal(LocalText.GetInstance().GetDomainText("Idiom_AutoCheck"), newest["냉난방"]);
                    Assert.Equal("200", newest["Error Unit"]);
                    Assert.False(ServiceManager.DeviceErrorHistoryService.IsErrorData);

                    string[] written = RecordFiles().Except(before).Where(f => f.Contains("_ErrorHistory_")).ToArray();
                    string raw = File.ReadAllText(written.Single(f => f.EndsWith(".txt")));
                    // Splitting on the byte text yields one more piece than there are matches:
                    // eight occurrences give nine pieces, hence Length - 1.
                    Assert.Equal(8, raw.Split(new[] { "32 C8 F1 F5" }, StringSplitOptions.None).Length - 1);
                    using (FileStream stream = File.OpenRead(written.Single(f => f.EndsWith(".xlsx"))))
                    {
                        XSSFWorkbook workbook = new XSSFWorkbook(stream);
                        // NPOI's LastRowNum is zero-based, so 4 means five rows: the header in row
                        // 0, with "Error Code" in its second cell, then four data rows.
                        Assert.Equal(4, workbook.GetSheetAt(0).LastRowNum);
                        Assert.Equal("Error Code", workbook.GetSheetAt(0).GetRow(0).GetCell(1).StringCellValue);
                    }
                }
                finally
                {
                    MonitoringTests.Disconnect();
                }
            }
        }

        [Fact]
        public void ABackupThatNoUnitAnswersEndsAndTheWindowIsEnabledAgain()
        {
            using (Units units = new Units())
            {
                MonitoringTests.Connect();
                List<bool> runs = new List<bool>();
                // Records each ErrorHistoryBackupRun flag in order. The run is expected to raise
                // true when it starts and false when it ends.
                EventHandler<BoolEventArgs> onRun = (s, e) => runs.Add(e.Boolean);
                ServiceManager.DeviceErrorHistoryService.ErrorHistoryBackupRun += onRun;
                // After STOP the units no longer answer, so the backup gets no replies and has to
                // end by itself.
                units.Signal("STOP");
                try
                {
                    App.Answering(DialogResult.OK, () =>
                    {
                        App.Click("Abnormal Data Backup");
                        Assert.False(App.Frame.Enabled);
                        // The wait needs both events; the Enabled check before it shows the window
                        // is locked from the start.
                        Assert.True(TestData.WaitUntil(() => runs.Count == 2));
                    });
                    Assert.Equal(new[] { true, false }, runs);
                    Assert.True(App.Frame.Enabled);
                    Assert.False(((Form)App.Field(App.Ribbon, "_eepromPregressBar")).Visible);
                }
                finally
                {
                    // CONT is sent and the handler removed in finally, so later tests get
                    // answering units and this list stops growing even after a failed assertion.
                    units.Signal("CONT");
                    ServiceManager.DeviceErrorHistoryService.ErrorHistoryBackupRun -= onRun;
                    MonitoringTests.Disconnect();
                }
            }
        }

        [Fact]
        public void ReportWizardSavesTheThreePagesAndClosingEnablesTheBackup()
        {
            using (new Units())
            {
                MonitoringTests.Connect();
                try
                {
                    // The wizard's device page lists the units known when it opens, so the test
                    // waits for all four first.
                    Assert.True(TestData.WaitUntil(() => ServiceManager.DeviceUnitService.Devices.Count == 4));
                    App.Click("Report Wizard");
                    ReportWizardController wizard = (ReportWizardController)App.Field(App.Ribbon, "_reportWizardController");
                    // The backup tool is off while the wizard is open; the check at the end shows
                    // that closing the wizard's form turns it back on.
                    Assert.False(App.Tool("Abnormal Data Backup").SharedProps.Enabled);
                    ((TextBox)App.Field(wizard, "_siteTextBox")).Text = "North Tower";
                    Button next = (Button)App.Field(wizard, "_nextButton");

                    // The first Next moves to the device page, the second starts the auto check
                    // whose completion is awaited, and the third saves and raises a single dialog.
                    next.PerformClick();
                    Assert.Equal(ReportWizardDisplayStage.DeviceDisplay, wizard.Stage);
                    Assert.Equal(4, ((ListView)App.Field(wizard, "_deviceListView")).Items.Count);
                    next.PerformClick();
                    Assert.True(TestData.WaitUntil(() => wizard.AutoCheckState == AutoCheckModeState.Completed));
                    // The dialog text is "title: path". Splitting into at most two parts on the
                    // first ": " keeps any later ": " inside the path.
                    string path = App.Answering(DialogResult.OK, () => next.PerformClick()).Single().Split(new[] { ": " }, 2, StringSplitOptions.None)[1];

                    string report = File.ReadAllText(path);
                    Assert.Contains("North Tower", report);
                    // The report is tab separated: these lines pair each unit type with its
                    // address text, and the last one matches an auto check row for unit 200.
                    Assert.Contains("OutdoorUnit\tC8", report);
                    Assert.Contains("IndoorUnit\t05", report);
                    Assert.Contains(LocalText.GetInstance().GetAppText("DlgReportWizard_AutoCheckFound"), report);
                    Assert.Contains("\t0\t200\t" + LocalText.GetInstance().GetDomainText("Idiom_AutoCheck"), report);

                    ((Form)App.Field(wizard, "_wizard")).Close();
                    Assert.True(App.Tool("Abnormal Data Backup").SharedProps.Enabled);
                }
                finally
                {
                    MonitoringTests.Disconnect();
                }
            }
        }

        [Fact]
        public void AutoStartUpResultShowsTheOutdoorValuesAndHidesTheRowsOfTheGridRules()
        {
            using (new Units())
            {
                MonitoringTests.Connect();
                try
                {
                    // Waits for one outdoor unit with OCMP3 among its values, so the values the
                    // dialog reads are present when it opens.
                    Assert.True(TestData.WaitUntil(() => ServiceManager.ReportDataService.TotalOutdoor == 1 && Outdoor.Values.ContainsKey("OCMP3")));
                    App.Click("Auto Start Up Result");

                    // The dialog sits behind the ribbon's result controller, and both are private
                    // fields.
                    TestRunResultDialog dialog = (TestRunResultDialog)App.Field(App.Field(App.Ribbon, "_testRunResultController"), "_dialog");
                    UltraGrid grid = dialog._testRunResultGrid._ultraGrid;
                    DataTable table = (DataTable)grid.DataSource;
                    Assert.True(dialog.Visible);
                    // Columns are named by unit address: "200" holds the outdoor unit, and "201"
                    // has no unit, so it shows "-" in each row.
                    Assert.Equal("Cool", table.Rows[1]["200"]);
                    // The cell is parsed back to a double and may differ from the raw OHP value by
                    // up to 0.5, which allows for rounding on display.
                    Assert.InRange(double.Parse((string)table.Rows[2]["200"]), (double)Outdoor.Values["OHP"].Data - 0.5, (double)Outdoor.Values["OHP"].Data + 0.5);
                    Assert.All(table.Rows.Cast<DataRow>(), row => Assert.Equal("-", row["201"]));

                    // One outdoor unit in cooling with a capacity above 14: the address row and the main EEV are hidden.
                    string[] hidden = grid.DisplayLayout.Rows.Cast<UltraGridRow>().Where(r => r.Hidden).Select(r => (string)r.Cells["InspectFactor"].Value).ToArray();
                    Assert.Equal(new[] { "Ctrl_ID", LocalText.GetInstance().GetAppText("TestRun_Factor_MainEev") }, hidden);

                    // A user close only hides the dialog; it stays undisposed.
                    dialog.Close();
                    Assert.False(dialog.Visible);
                    Assert.False(dialog.IsDisposed);
                    // The program's own closing, on application exit or shutdown, is not held up.
                    FormClosingEventArgs exit = new FormClosingEventArgs(CloseReason.ApplicationExitCall, false);
                    // OnFormClosing is protected, so it is invoked by reflection with an exit
                    // reason, and Cancel must stay false.
                    typeof(Form).GetMethod("OnFormClosing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(dialog, new object[] { exit });
                    Assert.False(exit.Cancel);
                }
                finally
                {
                    MonitoringTests.Disconnect();
                }
            }
        }

        [Fact]
        public void AutoStartUpResultIsDisabledForAProjectWithoutTestRunSupport()
        {
            using (new Units())
            {
                App.Start();
                // Opens VRF_HR rather than VRF_S, so this test connects by itself instead of using
                // MonitoringTests.Connect.
                App.DropDown("Open Project");
                App.Click("VRF_HR");
                ServiceManager.ConfigService.SelectedPort = Units.Port;
                App.Answering(DialogResult.Yes, () => App.Click("Connect"));
                try
                {
                    Assert.Equal(CommunicationStatus.Connected, ServiceManager.CommunicationService.Status);
                    Assert.False(App.Tool("Auto Start Up Result").SharedProps.Enabled);
                }
                finally
                {
                    MonitoringTests.Disconnect();
                }
            }
        }

        [Fact]
        public void RefrigerantDetectIsEnabledWhenTheModeStartsAndShowsTheFactorsWithTheirValues()
        {
            using (Units units = new Units())
            {
                MonitoringTests.Connect();
                try
                {
                    Assert.True(TestData.WaitUntil(() => ServiceManager.ReportDataService.TotalOutdoor == 1));
                    // The tool is off after connecting and turns on only after USR1 is sent to
                    // Units; the wait allows for the delay.
                    Assert.False(App.Tool("Refrigerant Detect").SharedProps.Enabled);
                    units.Signal("USR1");
                    Assert.True(TestData.WaitUntil(() => App.Tool("Refrigerant Detect").SharedProps.Enabled));

                    string[][] rows = null;
                    App.WhileShown<RefrigerantDetectView>(view =>
                    {
                        // Each row keeps the item text, its shown value, and the raw value of the
                        // outdoor unit under the protocol ID held in the item's Tag.
                        rows = ((ListView)App.Field(view, "_listView")).Items.Cast<ListViewItem>().Select(i => new[] { i.Text, i.SubItems[1].Text, Outdoor.Values[(string)i.Tag].Data.ToString() }).ToArray();
                        view.Close();
                        return true;
                    }, () => App.Click("Refrigerant Detect"));

                    Assert.Equal(new[] { "Refrigerant amount", "High pressure", "Low pressure", "Discharge temperature" }, rows.Select(r => r[0]));
                    // The shown text of each factor equals its raw value's ToString, so the view
                    // adds no formatting.
                    Assert.All(rows, r => Assert.Equal(r[2], r[1]));
                }
                finally
                {
                    MonitoringTests.Disconnect();
                }
            }
        }
    }
}
