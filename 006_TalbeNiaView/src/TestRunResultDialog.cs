using System.Windows.Forms;

namespace TalbeNia.View
{
    public partial class TestRunResultDialog : Form
    {
        public TestRunResultDialog()
        {
            InitializeComponent();
        }

        #region event
        private void TestRunResultDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close except the owner's closing is turned into Hide, so the dialog and its grid
            // can be reused.
            if (e.CloseReason != CloseReason.FormOwnerClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
        #endregion
    }
}
