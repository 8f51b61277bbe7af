/*
 * Offers English or Korean in a combo box whose index 0 means en-US and 1 means ko-KR. The
 * constructor folds the incoming culture to one of those two and preselects its index. OK compares
 * the selected culture's name with the folded one to set IsResultChanged, while Cancel closes
 * through its DialogResult and leaves the flag false. LocaleInformation builds a new culture from
 * the combo index on each read.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TalbeNia.Shared;

namespace TalbeNia.View
{
    /// <summary>
    /// Chooses the UI language, English or Korean. The caller stores the choice and applies it at
    /// the next start.
    /// </summary>
    public class OptionDialog : Form
    {
        #region Fields
        private const string EnglishName = "en-US";
        private const string KoreanName = "ko-KR";

        private CultureInfo _currentCulture;
        private bool _isResultChanged;

        private Label _languageLabel;
        private ComboBox _languageComboBox;
        private Button _okButton;
        private Button _cancelButton;
        #endregion

        #region Constructors
        public OptionDialog(CultureInfo current)
        {
            InitializeComponent();

            // "ko" is Korean; any other language, or none, is English.
            bool isKorean = current != null && current.TwoLetterISOLanguageName == "ko";
            // Folding matters for the comparison: with fr-FR or null passed in, OK on English
            // gives en-US against en-US, so no change is reported.
            _currentCulture = new CultureInfo(isKorean ? KoreanName : EnglishName);
            // The indexes follow the order in which InitializeComponent adds the items: English
            // first, then Korean.
            _languageComboBox.SelectedIndex = isKorean ? 1 : 0;
        }
        #endregion

        #region Properties
        /// <summary>
        /// True only after OK with a language other than the current one.
        /// </summary>
        public bool IsResultChanged
        {
            get { return _isResultChanged; }
        }

        /// <summary>
        /// The chosen culture: en-US or ko-KR.
        /// </summary>
        public CultureInfo LocaleInformation
        {
            get { return new CultureInfo(_languageComboBox.SelectedIndex == 1 ? KoreanName : EnglishName); }
        }
        #endregion

        #region Component layout
        private void InitializeComponent()
        {
            LocalText text = LocalText.GetInstance();

            _languageLabel = new Label();
            _languageComboBox = new ComboBox();
            _okButton = new Button();
            _cancelButton = new Button();
            SuspendLayout();

            _languageLabel.Location = new Point(16, 22);
            _languageLabel.Size = new Size(90, 20);
            _languageLabel.Text = text.GetAppText("DlgOption_LanguageLbl");

            _languageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _languageComboBox.Location = new Point(110, 18);
            _languageComboBox.Size = new Size(170, 24);
            _languageComboBox.Items.Add(text.GetAppText("DlgOption_LanguageEnglish"));
            _languageComboBox.Items.Add(text.GetAppText("DlgOption_LanguageKorean"));

            _okButton.Location = new Point(114, 64);
            _okButton.Size = new Size(80, 26);
            _okButton.Text = text.GetAppText("Idiom_OK");
            _okButton.Click += new EventHandler(_okButton_Click);

            _cancelButton.DialogResult = DialogResult.Cancel;
            _cancelButton.Location = new Point(200, 64);
            _cancelButton.Size = new Size(80, 26);
            _cancelButton.Text = text.GetAppText("Idiom_Cancel");

            AcceptButton = _okButton;
            CancelButton = _cancelButton;
            ClientSize = new Size(296, 104);
            Controls.Add(_languageLabel);
            Controls.Add(_languageComboBox);
            Controls.Add(_okButton);
            Controls.Add(_cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Text = text.GetAppText("DlgOption_Title");
            ResumeLayout(false);
        }
        #endregion

        #region event
        private void _okButton_Click(object sender, EventArgs e)
        {
            _isResultChanged = LocaleInformation.Name != _currentCulture.Name;
            DialogResult = DialogResult.OK;
        }
        #endregion
    }
}
