/*
 * Keeps the latest data text for every value ID seen by the communication service, and a map from
 * factor names to value IDs that SetRefrigerantMode replaces. Initialize builds one row per factor
 * from both maps under one lock, tagging each row with its ID. After that, each entity whose ID
 * belongs to a factor is pushed to its rows through ShowValue on the UI thread while the window is
 * visible. New factors appear only after SetRefrigerantMode is followed by Initialize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Shared;

namespace TalbeNia.View
{
    /// <summary>
    /// Lists the refrigerant-detection factors with their current values, updated live while
    /// shown. The latest value of every ID is kept from the communication service from
    /// construction on, so the list is filled as soon as it is built.
    /// </summary>
    public class RefrigerantDetectView : Form
    {
        #region Fields
        /// <summary>
        /// Guards both maps, because EntityReceived can run off the UI thread (its handler checks
        /// InvokeRequired) while Initialize or SetRefrigerantMode runs.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Factor name to protocol value ID.
        /// </summary>
        private Dictionary<string, string> _factors = new Dictionary<string, string>();
        /// <summary>
        /// Latest data text by value ID, from any sender.
        /// </summary>
        private Dictionary<string, string> _values = new Dictionary<string, string>();

        private ListView _listView;
        private ColumnHeader _factorColumn;
        private ColumnHeader _valueColumn;
        private Button _closeButton;
        #endregion

        #region Constructors
        public RefrigerantDetectView()
        {
            InitializeComponent();
            ServiceManager.CommunicationService.EntityReceived += new EventHandler<DataEntityEventArgs>(CommunicationService_EntityReceived);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Takes a copy of the factors (name to value ID); Initialize lists them. Safe from any thread.
        /// </summary>
        public void SetRefrigerantMode(Dictionary<string, string> factors)
        {
            lock (_lock)
            {
                // The copy keeps later changes to the caller's dictionary out of the list; null
                // gives no rows at the next Initialize.
                _factors = factors == null ? new Dictionary<string, string>() : new Dictionary<string, string>(factors);
            }
        }

        /// <summary>
        /// Rebuilds the list: one row per factor with its current value.
        /// </summary>
        public void Initialize()
        {
            _listView.BeginUpdate();
            _listView.Items.Clear();
            lock (_lock)
            {
                foreach (KeyValuePair<string, string> factor in _factors)
                {
                    string value;
                    // An ID not yet received leaves value null, shown as an empty cell until an
                    // entity arrives.
                    _values.TryGetValue(factor.Value, out value);
                    ListViewItem item = new ListViewItem(new string[] { factor.Key, value ?? "" });
                    // The tag lets ShowValue find the row by ID; two factors with the same ID get
                    // two rows, and both are updated.
                    item.Tag = factor.Value;
                    _listView.Items.Add(item);
                }
            }
            _listView.EndUpdate();
        }

        private void ShowValue(string id, string value)
        {
            foreach (ListViewItem item in _listView.Items)
            {
                if ((string)item.Tag == id)
                {
                    // Sub-item 1 is the value column; every row with the ID is updated, not just
                    // the first.
                    item.SubItems[1].Text = value;
                }
            }
        }
        #endregion

        #region Component layout
        private void InitializeComponent()
        {
            LocalText text = LocalText.GetInstance();

            _listView = new ListView();
            _factorColumn = new ColumnHeader();
            _valueColumn = new ColumnHeader();
            _closeButton = new Button();
            SuspendLayout();

            _factorColumn.Text = text.GetAppText("DlgRefrigerant_FactorCol");
            _factorColumn.Width = 200;
            _valueColumn.Text = text.GetAppText("DlgRefrigerant_ValueCol");
            _valueColumn.Width = 130;

            _listView.Columns.AddRange(new ColumnHeader[] { _factorColumn, _valueColumn });
            _listView.FullRowSelect = true;
            _listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            _listView.Location = new Point(12, 12);
            _listView.Size = new Size(356, 200);
            _listView.View = System.Windows.Forms.View.Details;

            _closeButton.DialogResult = DialogResult.OK;
            _closeButton.Location = new Point(288, 222);
            _closeButton.Size = new Size(80, 26);
            _closeButton.Text = text.GetAppText("Idiom_Close");

            AcceptButton = _closeButton;
            CancelButton = _closeButton;
            ClientSize = new Size(380, 260);
            Controls.Add(_listView);
            Controls.Add(_closeButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = text.GetAppText("DlgRefrigerant_Title");
            ResumeLayout(false);
        }
        #endregion

        #region event
        private void CommunicationService_EntityReceived(object sender, DataEntityEventArgs e)
        {
            DataEntity entity = e.DataEntity;
            if (entity == null || entity.ID == null)
            {
                return;
            }

            string id = entity.ID;
            string value = entity.Data == null ? "" : entity.Data.ToString();
            bool isFactor;
            lock (_lock)
            {
                // Values are stored for every ID, listed or not, so a later mode that lists the ID
                // shows the value at once.
                _values[id] = value;
                isFactor = _factors.ContainsValue(id);
            }

            // A hidden or unbuilt window skips the row update; the stored value shows at the next
            // Initialize.
            if (!isFactor || IsDisposed || !IsHandleCreated || !Visible)
            {
                return;
            }

            if (InvokeRequired)
            {
                try
                {
                    // Queues ShowValue on the UI thread without blocking the sender, with this
                    // entity's id and value captured now.
                    BeginInvoke(new Action<string, string>(ShowValue), id, value);
                }
                catch (InvalidOperationException)
                {
                    // The handle went away meanwhile; Initialize lists the value next time.
                }
            }
            else
            {
                ShowValue(id, value);
            }
        }
        #endregion
    }
}
