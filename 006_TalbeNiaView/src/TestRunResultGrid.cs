/*
 * Wraps an UltraGrid whose rows are inspection factors and whose unit columns have numeric keys
 * ("200" to "203"), and shows or hides rows to suit the connected equipment. Each row method finds
 * rows by comparing the InspectFactor cell text with texts from LocalText, so the rows must
 * already be bound, and the match follows the current language's texts. The data for these choices
 * comes from ServiceManager.ReportDataService: the outdoor count, the compressor capacity and each
 * outdoor unit's operation mode. AdjustRowDisplay runs its three steps in a fixed order, and later
 * steps can show rows that earlier steps hid.
 */
using System;
using System.Windows.Forms;
using TalbeNia.Shared;

namespace TalbeNia.View
{
    /// <summary>
    /// 測試結果的表格元件
    /// </summary>
    public partial class TestRunResultGrid : UserControl
    {
        /// <summary>
        /// 建構式
        /// </summary>
        public TestRunResultGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 調整欄位隱藏
        /// </summary>
        public void InitRow()
        {
            // Hides a fixed set of five rows and never shows any row. A later AdjustRowModule or
            // AdjustRowComp call can show some of them again.
            foreach (Infragistics.Win.UltraWinGrid.UltraGridRow tmpGridRow in _ultraGrid.DisplayLayout.Rows)
            {
                //機種為Multi且沒有對接給的設備
                if (tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_HighPressure") ||
                    tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_LowPressure") ||
                    tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_IndoorSensor") ||
                    tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_CurrentComp3") ||
                    tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_RunComp3"))
                {
                    tmpGridRow.Hidden = true;
                }
            }
        }

        /// <summary>
        /// 調整機種
        /// 協議方式
        /// Eev類型
        /// </summary>
        public void AdjustRowModule()
        {
            //移除第一列，因為綁Ctrl_ID跟此次需求冷媒管不合
            _ultraGrid.DisplayLayout.Rows[0].Hidden = true;

            // Exactly one outdoor unit shows the five rows. Any other count, including 0 or 2,
            // hides them.
            if (Service.ServiceManager.ReportDataService.TotalOutdoor == 1)
            {
                foreach (Infragistics.Win.UltraWinGrid.UltraGridRow tmpGridRow in _ultraGrid.DisplayLayout.Rows)
                {
                    // This set differs from InitRow's set: it adds the hot gas and oil gas valve
                    // rows, and it leaves out the Comp3 rows, which AdjustRowComp handles.
                    if (tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_HighPressure") ||
                        tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_LowPressure") ||
                        tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_IndoorSensor") ||
                        tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_HotGasValve") ||
                        tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_OilGasValve"))
                    {
                        tmpGridRow.Hidden = false;
                    }
                }
            }
            else
            {
                foreach (Infragistics.Win.UltraWinGrid.UltraGridRow tmpGridRow in _ultraGrid.DisplayLayout.Rows)
                {
                    if (tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_HighPressure") ||
                        tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_LowPressure") ||
                        tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_IndoorSensor") ||
                        tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_HotGasValve") ||
                        tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_OilGasValve"))
                    {
                        tmpGridRow.Hidden = true;
                    }
                }
            }
        }

        /// <summary>
        /// 調整室外機運轉模式
        /// </summary>
        public void AdjustRowOutdoorOperation()
        {
            //空調是否為強冷 true就是強冷
            bool proved = true;

            // Checks every outdoor unit, and a single unit that is not in cool mode is enough to
            // clear the flag.
            foreach (Shared.ReportOutdoorData tmpOutdoor in Service.ServiceManager.ReportDataService.ReportOutdoorData)
            {

                foreach (Infragistics.Win.UltraWinGrid.UltraGridRow tmpGridRow in _ultraGrid.DisplayLayout.Rows)
                {
                    if (tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_OperMode"))
                    {
                        // The outdoor address as text is used as the column key, so an address of
                        // 201 reads the "201" column. That column must exist, or the cell lookup
                        // fails.
                        if (tmpGridRow.Cells[tmpOutdoor.OutdoorAddr.ToString()].Value.ToString() != LocalText.GetInstance().GetDomainText("Idiom_Cool"))
                        {
                            proved = false;
                        }
                    }
                }
            }

            // The flag is applied in a second pass, after every outdoor unit has been checked.
            foreach (Infragistics.Win.UltraWinGrid.UltraGridRow tmpGridRow in _ultraGrid.DisplayLayout.Rows)
            {
                if (tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_MainEev"))
                {
                    if (proved)
                    {
                        tmpGridRow.Hidden = true;
                    }
                    else
                    {
                        tmpGridRow.Hidden = false;
                    }
                }
            }
        }

        /// <summary>
        /// 調整comp類別
        /// </summary>
        public void AdjustRowComp()
        {
            foreach (Infragistics.Win.UltraWinGrid.UltraGridRow tmpGridRow in _ultraGrid.DisplayLayout.Rows)
            {
                //機種為Multi且沒有對接給的設備
                if (tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_CurrentComp3") ||
                    tmpGridRow.Cells["InspectFactor"].Value.ToString() == LocalText.GetInstance().GetAppText("TestRun_Factor_RunComp3"))
                {
                    // The comparison is strict, so a capacity of 15 shows the Comp3 rows and a
                    // capacity of exactly 14 hides them.
                    if (Service.ServiceManager.ReportDataService.GetCompCapacity() > 14)
                    {
                        tmpGridRow.Hidden = false;
                    }
                    else
                    {
                        tmpGridRow.Hidden = true;
                    }
                }
            }
        }

        public void SortColumn()
        {
            // Only the first band is reordered; the grid defines a single band.
            foreach (Infragistics.Win.UltraWinGrid.UltraGridColumn tmpColumn in _ultraGrid.DisplayLayout.Bands[0].Columns)
            {
                //項目欄
                if (tmpColumn.Key == "InspectFactor")
                {
                    // Keeps the factor column leftmost.
                    tmpColumn.Header.VisiblePosition = 0;
                }
                else if (StringConvert.IsNumber(tmpColumn.Key))
                {
                    // Only numeric keys reach this branch. Non-numeric keys such as Visible,
                    // CanEdit and ProtocolID keep their designer positions.
                    int tmpKeyToInt = Convert.ToInt32(tmpColumn.Key);

                    int ColumnKeyOffset = 199;  //欄位偏移量，使欄位第一格從1開始起算，不照Control_ID排序

                    // Column "200" gets position 1 and column "203" gets position 4, so the units
                    // follow the factor column in key order.
                    tmpColumn.Header.VisiblePosition = tmpKeyToInt - ColumnKeyOffset;
                }

                // Applies to every column, including the hidden ones, and replaces the per-column
                // alignment set in the designer.
                tmpColumn.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                // Makes every cell read-only, whatever activation the designer gave the column.
                tmpColumn.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            }
        }

        public void AdjustRowDisplay()
        {
            // The module step comes first. It hides row 0 and sets the pressure, sensor and valve
            // rows.
            AdjustRowModule();
            // Shows or hides the Comp3 rows by compressor capacity, so it decides those rows
            // whatever InitRow did to them.
            AdjustRowComp();
            // Runs last and only touches the main EEV row, so the order among these three steps
            // affects no shared row.
            AdjustRowOutdoorOperation();
        }

        /// <summary>
        /// 設定Grid的寬度大小
        /// </summary>
        /// <param name="width">Grid寬度</param>
        /// <param name="height">Graid的高度</param>
        public void SetGridSize(int width, int height)
        {
            System.Drawing.Size tmpSize = new System.Drawing.Size();
            tmpSize.Width = width;
            tmpSize.Height = height;
            // Only the inner grid is resized, not this control. The designer docks the grid to
            // Fill, so a later layout pass may replace this size.
            this._ultraGrid.Size = tmpSize;
        }
    }
}
