/*
 * Collects an outdoor unit's error history from the communication service into four per-unit
 * tables and, while a backup is running, into files. The communication service's backup-run event
 * switches the receive packet type, opens or closes the backup files, and is raised again to this
 * class's own subscribers. Each raw error-history packet is written to a text file. Each parsed
 * packet goes to the Excel backup and then becomes one new row in every table.
 * SendRequestErrorHistory empties the rows before asking the device again, so the tables hold only
 * the latest response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

using TalbeNia.Shared;

namespace TalbeNia.Service
{
    public class DeviceErrorHistoryService
    {
        /// <summary>
        /// Writes raw packets and parsed packets to backup files; it is initialized from BaseInfo
        /// when a backup starts, and its files are closed when the backup stops.
        /// </summary>
        private ErrorHistoryBackup _errorHistoryFileBackup;
        private bool _isBackupRun;
        private bool _isReportWizard;
        /// <summary>
        /// Starts true and is set back to true when a backup starts; FillErrorDataRow sets it to
        /// false when any parsed value equals the localized auto-check text.
        /// </summary>
        private bool _isErrorData;

        /// <summary>
        /// Passed to the backup's Initialize when a backup starts, so it must be set before the
        /// communication service signals the start.
        /// </summary>
        private BackupInfo _baseInfo;
        public BackupInfo BaseInfo
        {
            get { return _baseInfo; }
            set { _baseInfo = value; }
        }

        public bool IsBackupRun
        {
            get { return _isBackupRun; }
            set { _isBackupRun = value; }
        }
        public bool IsErrorData
        {
            get { return _isErrorData; }
            set { _isErrorData = value; }
        }
        public bool IsReportWizard
        {
            get { return _isReportWizard; }
            set { _isReportWizard = value; }
        }
        public event EventHandler<BoolEventArgs> ErrorHistoryBackupRun;
        /// <summary>
        /// One table per outdoor unit, four in all, each with the shared columns plus columns
        /// prefixed Unit1- to Unit4-.
        /// </summary>
        private ErrorHistoryDataSet.OutdoorErrorDataTable[] _errorDataTable = new ErrorHistoryDataSet.OutdoorErrorDataTable[4];
        public DataTable[] ErrorDataTable
        {
            get
            {
                // Returns the field array itself, so callers see rows as they are added and
                // cleared; the array is exposed as DataTable[] through array covariance.
                return _errorDataTable;
            }
        }
        public DeviceErrorHistoryService()
        {
            ServiceManager.CommunicationService.ErrorHistoryPacketReceived += 
                new EventHandler<BytesReceiveEventArgs>(CommunicationService_ErrorHistoryPacketReceived);
            ServiceManager.CommunicationService.ErrorHistroyPacketParsed +=
                new EventHandler<ParsedEEPROMPacketEventArgs>(CommunicationService_ErrorHistroyPacketParsed);
            ServiceManager.CommunicationService.ErrorHistoryBackupRun +=
                new EventHandler<BoolEventArgs>(CommunicationService_ErrorHistoryBackupRun);

            _errorHistoryFileBackup = new ErrorHistoryBackup();
            // The tables must exist before InitSetDataTable runs, because it first calls
            // ClearDataTable on every entry and only then replaces them.
            for (int i = 0; i < _errorDataTable.Length; i++)
            {
                _errorDataTable[i] = new ErrorHistoryDataSet.OutdoorErrorDataTable();
            }
            _isReportWizard = false;
            _isBackupRun = false;
            _isErrorData = true;
            InitSetDataTable();
        }

        private void CommunicationService_ErrorHistoryBackupRun(object sender, BoolEventArgs e)
        {
            if (e.Boolean)
            {
                // Starting a backup switches the communication service to the DebugError packet
                // type; stopping returns it to MonitoringView.
                ServiceManager.CommunicationService.ReceivePacketType = ReceivePacketType.DebugError;
                // Uses whatever BaseInfo holds at this moment; the error flag is reset so the new
                // run counts as error data until an auto-check value is seen.
                _errorHistoryFileBackup.Initialize(_baseInfo);
                _isBackupRun = true;
                _isErrorData = true;
                if (ErrorHistoryBackupRun != null)
                {
                    ErrorHistoryBackupRun(this, new BoolEventArgs(true));
                }
            }
            else
            {
                ServiceManager.CommunicationService.ReceivePacketType = ReceivePacketType.MonitoringView;
                // Both backup files are closed before subscribers are told the run has ended.
                _errorHistoryFileBackup.CloseExcelFile();
                _errorHistoryFileBackup.CloseRawDataFile();
                _isBackupRun = false;
                if (ErrorHistoryBackupRun != null)
                {
                    ErrorHistoryBackupRun(this, new BoolEventArgs(false));
                }
            }
        }

        private void CommunicationService_ErrorHistroyPacketParsed(object sender, ParsedEEPROMPacketEventArgs e)
        {
             // The parsed packet is saved to the Excel backup before it is added to the tables.
             _errorHistoryFileBackup.SaveEEPROMToExcel(e.ParsedErrorHistoryPacket);
            FillErrorDataRow(e.ParsedErrorHistoryPacket);
        }
        /// <summary>
        /// Adds exactly one row to each of the four tables per parsed packet. Each column is filled
        /// from the dictionary entry of the same name, and a column with no entry gets "-". Because
        /// unit columns carry their unit prefix, a key such as "Unit2-CT1" fills only the second
        /// table, while a shared key such as "Error Code" fills that column in all four.
        /// </summary>
        private void FillErrorDataRow(Dictionary<string, string> dictionary)
        {
            // Looked up once per packet; a match in any column marks the data as not being error
            // data.
            string idiom_AutoCheck = LocalText.GetInstance().GetDomainText("Idiom_AutoCheck");
            for (int i = 0; i < _errorDataTable.Length; i++)
            {
                DataRow row = _errorDataTable[i].NewRow();
                foreach (DataColumn col in _errorDataTable[i].Columns)
                {
                    string colName = col.ColumnName;
                    if (dictionary.ContainsKey(colName))
                    {
                        string data = dictionary[colName];
                        row[colName] = data;
                        if (idiom_AutoCheck == data)
                            _isErrorData = false;
                    }
                    else
                    {
                        row[colName] = "-";
                    }
                }
                _errorDataTable[i].Rows.Add(row);
            }	
        }
        /// <summary>
        /// Returns the run-mode label for a Korean or English UI culture and an empty string for
        /// any other language.
        /// </summary>
        private string GetRunModeText()
        {
            string text = string.Empty;
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "ko")
            {
                text = "자동점검";
            }
            else if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "en")
            {
                text = "Auto Inspection";
            }
            return text;
        }
        private void CommunicationService_ErrorHistoryPacketReceived(object sender, BytesReceiveEventArgs e)
        {
            _errorHistoryFileBackup.SaveRawdataToTxt(e);
        }
        /// <summary>
        /// Replaces each of the four tables with a fresh one and adds five shared columns and 46
        /// unit-specific columns. The prefix comes from the table index, so table 0 gets names like
        /// "Unit1-CT1" and table 3 gets "Unit4-CT1". FillErrorDataRow depends on these names
        /// matching the parsed packet's keys exactly. Table objects a caller took from
        /// ErrorDataTable before this call receive no further rows.
        /// </summary>
        public void InitSetDataTable()
        {
            ClearDataTable();
            for (int i = 0; i < _errorDataTable.Length; i++)
            {
                _errorDataTable[i] = new ErrorHistoryDataSet.OutdoorErrorDataTable();
                _errorDataTable[i].Columns.Add("시간");
                _errorDataTable[i].Columns.Add("실내기 용량합");
                _errorDataTable[i].Columns.Add("Error Code");
                _errorDataTable[i].Columns.Add("Error Unit");
                _errorDataTable[i].Columns.Add("냉난방");

                string title = string.Format("Unit" + (i + 1).ToString() + "-");
                _errorDataTable[i].Columns.Add(title + "운전모드");
                _errorDataTable[i].Columns.Add(title + "운전용량");
                _errorDataTable[i].Columns.Add(title + "LoadingTime");
                _errorDataTable[i].Columns.Add(title + "Discharge1");
                _errorDataTable[i].Columns.Add(title + "Discharge2");
                _errorDataTable[i].Columns.Add(title + "Discharge3");
                _errorDataTable[i].Columns.Add(title + "CT1");
                _errorDataTable[i].Columns.Add(title + "CT2");
                _errorDataTable[i].Columns.Add(title + "CT3");
                _errorDataTable[i].Columns.Add(title + "Sump1");
                _errorDataTable[i].Columns.Add(title + "Sump2");
                _errorDataTable[i].Columns.Add(title + "Sump3");
                _errorDataTable[i].Columns.Add(title + "Outdoor");
                _errorDataTable[i].Columns.Add(title + "CondOut");
                _errorDataTable[i].Columns.Add(title + "HighPressure");
                _errorDataTable[i].Columns.Add(title + "LowPressure");
                _errorDataTable[i].Columns.Add(title + "Suction");
                _errorDataTable[i].Columns.Add(title + "DoubleTube");
                _errorDataTable[i].Columns.Add(title + "OilBalance");
                _errorDataTable[i].Columns.Add(title + "EviIn");
                _errorDataTable[i].Columns.Add(title + "EviOut");
                _errorDataTable[i].Columns.Add(title + "HR EEV");
                _errorDataTable[i].Columns.Add(title + "EVI EEV");
                _errorDataTable[i].Columns.Add(title + "EEV Step");
                _errorDataTable[i].Columns.Add(title + "Fan Step");
                _errorDataTable[i].Columns.Add(title + "PWM Valve");
                _errorDataTable[i].Columns.Add(title + "Comp1");
                _errorDataTable[i].Columns.Add(title + "Comp2");
                _errorDataTable[i].Columns.Add(title + "Comp3");
                _errorDataTable[i].Columns.Add(title + "Accumulator CCH");
                _errorDataTable[i].Columns.Add(title + "Comp1 CCH");
                _errorDataTable[i].Columns.Add(title + "Comp2 CCH");
                _errorDataTable[i].Columns.Add(title + "Comp3 CCH");
                _errorDataTable[i].Columns.Add(title + "HotGas Valve");
                _errorDataTable[i].Columns.Add(title + "Liquid1 Valve");
                _errorDataTable[i].Columns.Add(title + "OutEEV Valve");
                _errorDataTable[i].Columns.Add(title + "MainCool Valve");
                _errorDataTable[i].Columns.Add(title + "4Way Valve");
                _errorDataTable[i].Columns.Add(title + "Balance1 Valve");
                _errorDataTable[i].Columns.Add(title + "Balance2 Valve");
                _errorDataTable[i].Columns.Add(title + "Balance3 Valve");
                _errorDataTable[i].Columns.Add(title + "EVI Valve");
                _errorDataTable[i].Columns.Add(title + "EVISol1 Valve");
                _errorDataTable[i].Columns.Add(title + "EVISol2 Valve");
                _errorDataTable[i].Columns.Add(title + "EVISol3 Valve");
                _errorDataTable[i].Columns.Add(title + "Oil Gas Valve");
            }
        }
        public void SendRequestErrorHistory()
        {
            // When the communication service cannot send a command, nothing happens and the
            // current rows stay.
            if (ServiceManager.CommunicationService.CanSendCommand)
            {
                // Rows are cleared before the request so the response does not mix with the
                // previous history; the columns stay.
                ClearDataTableRow();
                ServiceManager.CommunicationService.SendRequestErrorHistory();
            }
        }

        public void ClearDataTable()
        {
            for (int i = 0; i < _errorDataTable.Length; i++)
            {
                _errorDataTable[i].Clear();
            }
        }
        private void ClearDataTableRow()
        {
            for (int i = 0; i < _errorDataTable.Length; i++)
            {
                _errorDataTable[i].Rows.Clear();
            }
        }
    }
}
