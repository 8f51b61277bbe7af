namespace TalbeNia.View
{
    partial class TestRunResultDialog
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestRunResultDialog));
            this._testRunResultGrid = new TalbeNia.View.TestRunResultGrid();
            this.SuspendLayout();
            // 
            // _testRunResultGrid
            // 
            resources.ApplyResources(this._testRunResultGrid, "_testRunResultGrid");
            this._testRunResultGrid.Name = "_testRunResultGrid";
            // 
            // TestRunResultDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._testRunResultGrid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TestRunResultDialog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TestRunResultDialog_FormClosing);
            this.ResumeLayout(false);

        }

        public TestRunResultGrid _testRunResultGrid;

        #endregion
    }
}
