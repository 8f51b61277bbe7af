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
            // A close by the user is turned into Hide, so the dialog and its grid can be reused; the
            // program's own closing (application exit, shutdown) goes through.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
        #endregion
    }
}
