using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using TalbeNia.Shared;
using TalbeNia.Shared.IO;

namespace TalbeNia.Service
{
    /// <summary>
    /// Writes an error-history backup into today's record folder: the raw records to a text file
    /// as they arrive, and the decoded records to a workbook, a row a record.
    /// </summary>
    public class ErrorHistoryBackup
    {
        private StreamWriter _rawDataWriter;
        private IWorkbook _workbook;
        private ISheet _sheet;
        private List<string> _columns;
        private string _excelPath;

        public void Initialize(BackupInfo info)
        {
            CloseRawDataFile();
            string folder = IOPath.GenerateRecordDirectory(info.BackupDirectory, info.ModelName);
            string name = info.ModelName + "_ErrorHistory";
            _rawDataWriter = new StreamWriter(folder + "\\" + IOPath.GenerateFileName(name, "txt", "1", true), true);
            _excelPath = folder + "\\" + IOPath.GenerateFileName(name, "xlsx", "1", true);
            _workbook = new XSSFWorkbook();
            _sheet = _workbook.CreateSheet("ErrorHistory");
            _columns = new List<string>();
        }

        /// <summary>
        /// One line a record: the time it arrived and its bytes in hex.
        /// </summary>
        public void SaveRawdataToTxt(BytesReceiveEventArgs e)
        {
            if (_rawDataWriter == null) return;
            _rawDataWriter.WriteLine(e.TimeStamp.ToString("HH:mm:ss.ff") + "\t" + e.Data.ToString(e.Data.Length, " "));
            _rawDataWriter.Flush();
        }

        /// <summary>
        /// Adds a row; the names of the first record become the header.
        /// </summary>
        public void SaveEEPROMToExcel(Dictionary<string, string> record)
        {
            if (_sheet == null) return;
            if (_columns.Count == 0)
            {
                _columns.AddRange(record.Keys);
                IRow header = _sheet.CreateRow(0);
                for (int i = 0; i < _columns.Count; i++) header.CreateCell(i).SetCellValue(_columns[i]);
            }

            IRow row = _sheet.CreateRow(_sheet.LastRowNum + 1);
            for (int i = 0; i < _columns.Count; i++)
            {
                string value;
                row.CreateCell(i).SetCellValue(record.TryGetValue(_columns[i], out value) ? value : "-");
            }
        }

        /// <summary>
        /// Writes the workbook, if any record came.
        /// </summary>
        public void CloseExcelFile()
        {
            if (_sheet != null && _columns.Count > 0)
            {
                using (FileStream stream = File.Create(_excelPath))
                {
                    _workbook.Write(stream);
                }
            }
            _sheet = null;
        }

        public void CloseRawDataFile()
        {
            if (_rawDataWriter != null)
            {
                _rawDataWriter.Close();
                _rawDataWriter = null;
            }
        }
    }
}
