using System;
using System.Collections.Generic;
using System.Data;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.View;

namespace TalbeNia.Controller
{
    /// <summary>
    /// The test-run result window: a row an inspection factor, a column an outdoor unit, filled
    /// from the outdoor units' latest values.
    /// </summary>
    public class TestRunResultController
    {
        /// <summary>
        /// The factors in row order, each with the text key of its name and its protocol value.
        /// The first row, the units' addresses, is hidden by the grid.
        /// </summary>
        private static readonly string[,] _factors =
        {
            { "TestRun_Factor_OperMode", "OMODE" },
            { "TestRun_Factor_HighPressure", "OHP" },
            { "TestRun_Factor_LowPressure", "OLP" },
            { "TestRun_Factor_IndoorSensor", "OISENS" },
            { "TestRun_Factor_MainEev", "OMEEV" },
            { "TestRun_Factor_HotGasValve", "OHGV" },
            { "TestRun_Factor_OilGasValve", "OOGV" },
            { "TestRun_Factor_CurrentComp3", "OCT3" },
            { "TestRun_Factor_RunComp3", "OCMP3" },
        };

        private TestRunResultDialog _dialog;

        public TestRunResultController()
        {
            _dialog = new TestRunResultDialog();
        }

        /// <summary>
        /// Shows the window with the values of now, or hides it.
        /// </summary>
        public void ToggleShow(bool show)
        {
            if (!show)
            {
                _dialog.Hide();
                return;
            }

            TestRunResultGrid grid = _dialog._testRunResultGrid;
            grid._ultraGrid.DataSource = CreateResultTable();
            grid.InitRow();
            grid.SortColumn();
            grid.AdjustRowDisplay();
            grid.SetGridSize(grid.Width, grid.Height);
            _dialog.Show();
            _dialog.BringToFront();
        }

        /// <summary>
        /// Columns InspectFactor, "200".."203", Visible, CanEdit and ProtocolID; an outdoor
        /// unit that sent no value shows "-".
        /// </summary>
        public DataTable CreateResultTable()
        {
            DataTable table = new DataTable("TestRunResult");
            table.Columns.Add("InspectFactor");
            for (int address = 200; address <= 203; address++)
            {
                table.Columns.Add(address.ToString());
            }
            table.Columns.Add("Visible", typeof(bool));
            table.Columns.Add("CanEdit", typeof(bool));
            table.Columns.Add("ProtocolID");

            List<ReportOutdoorData> outdoors = new List<ReportOutdoorData>(ServiceManager.ReportDataService.ReportOutdoorData);
            DataRow addressRow = NewRow(table, "Ctrl_ID", "");
            foreach (ReportOutdoorData outdoor in outdoors)
            {
                addressRow[outdoor.OutdoorAddr.ToString()] = outdoor.OutdoorAddr.ToString();
            }

            for (int i = 0; i < _factors.GetLength(0); i++)
            {
                DataRow row = NewRow(table, LocalText.GetInstance().GetAppText(_factors[i, 0]), _factors[i, 1]);
                foreach (ReportOutdoorData outdoor in outdoors)
                {
                    DataEntity value;
                    if (outdoor.Values.TryGetValue(_factors[i, 1], out value) && value.Data != null)
                    {
                        row[outdoor.OutdoorAddr.ToString()] = value.Data is double ? ((double)value.Data).ToString("0.#") : value.Data.ToString();
                    }
                }
            }
            return table;
        }

        private static DataRow NewRow(DataTable table, string factor, string protocolID)
        {
            DataRow row = table.NewRow();
            row["InspectFactor"] = factor;
            for (int address = 200; address <= 203; address++)
            {
                row[address.ToString()] = "-";
            }
            row["Visible"] = true;
            row["CanEdit"] = false;
            row["ProtocolID"] = protocolID;
            table.Rows.Add(row);
            return row;
        }
    }
}
