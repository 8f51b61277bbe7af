using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using TalbeNia.Shared;
using TalbeNia.Shared.IO;

namespace TalbeNia.Service
{
    /// <summary>
    /// While recording, writes every Interval seconds one row of each unit's current values to a
    /// workbook in today's record folder: one sheet a unit, named "DeviceType address", outdoor
    /// units first.
    /// </summary>
    public class ExcelRecordService
    {
        private Timer _timer;
        private IWorkbook _workbook;
        private string _filePath;

        public ExcelRecordService()
        {
            _timer = new Timer();
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        /// <summary>
        /// Seconds between rows.
        /// </summary>
        public int Interval
        {
            set { _timer.Interval = value * 1000; }
        }

        public void Start(BackupInfo info)
        {
            string folder = IOPath.GenerateRecordDirectory(info.BackupDirectory, info.ModelName);
            _filePath = folder + "\\" + IOPath.GenerateFileName(info.ModelName, "xlsx", "1", true);
            _workbook = new XSSFWorkbook();
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
            _workbook = null;
        }

        /// <summary>
        /// Adds a row to each unit's sheet, then writes the workbook.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            foreach (DeviceUnit device in ServiceManager.DeviceUnitService.Devices.Values)
            {
                string sheetName = device.DeviceType + " " + device.Address;
                ISheet sheet = _workbook.GetSheet(sheetName);
                if (sheet == null)
                {
                    sheet = CreateSheet(sheetName, device.GadgetEntities);
                }

                IRow row = sheet.CreateRow(sheet.LastRowNum + 1);
                row.CreateCell(0).SetCellValue(now.ToString("yyyy-MM-dd HH:mm:ss"));
                for (int i = 0; i < device.GadgetEntities.Count; i++)
                {
                    row.CreateCell(i + 1).SetCellValue(device.GadgetEntities[i].ToString());
                }
            }

            using (FileStream stream = File.Create(_filePath))
            {
                _workbook.Write(stream);
            }
        }

        /// <summary>
        /// A sheet with a header of the entities' names, put in its place among the others.
        /// </summary>
        private ISheet CreateSheet(string sheetName, List<GadgetEntity> entities)
        {
            ISheet sheet = _workbook.CreateSheet(sheetName);
            IRow header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue("Time");
            for (int i = 0; i < entities.Count; i++)
            {
                header.CreateCell(i + 1).SetCellValue(entities[i].Name);
            }

            List<string> names = new List<string>();
            for (int i = 0; i < _workbook.NumberOfSheets; i++)
            {
                names.Add(_workbook.GetSheetName(i));
            }
            names.Sort(new SheetCompare());
            for (int i = 0; i < names.Count; i++)
            {
                _workbook.SetSheetOrder(names[i], i);
            }
            return sheet;
        }
    }
}
