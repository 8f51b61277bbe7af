/*
 * Lists the units the device service knows, one row per address in ascending order, showing the
 * address in hexadecimal and decimal, the device type and, for units reported after Initialize,
 * the time they were found. Initialize makes sure a window handle exists, subscribes to
 * DeviceAdded once and refills the list from a copy of the service's device table. Later reports
 * arrive in DeviceUnitService_DeviceAdded, which reads the device type on the reporting thread and
 * hands the row to AddDevice on the UI thread. Closing the form ends the subscription.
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
    /// A modeless window listing the units found on the bus, sorted by address. Units found while
    /// it is open are added as the device service reports them.
    /// </summary>
    public class TrackingDetect : Form
    {
        #region Fields
        private bool _isSubscribed;

        private ListView _listView;
        private ColumnHeader _hexColumn;
        private ColumnHeader _decimalColumn;
        private ColumnHeader _deviceTypeColumn;
        private ColumnHeader _foundTimeColumn;
        #endregion

        #region Constructors
        public TrackingDetect()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clears the list, then lists the units present and follows the ones found from now on.
        /// The time found is known only for those.
        /// </summary>
        public void Initialize()
        {
            // With a handle, a unit reported by the communication thread is marshalled here.
            if (!IsHandleCreated)
            {
                CreateHandle();
            }
            if (!_isSubscribed)
            {
                ServiceManager.DeviceUnitService.DeviceAdded += new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
                _isSubscribed = true;
            }

            _listView.BeginUpdate();
            _listView.Items.Clear();
            // The loop walks a copy of the table, so a unit the service adds meanwhile does not
            // change the collection being enumerated.
            foreach (DeviceUnit device in new List<DeviceUnit>(ServiceManager.DeviceUnitService.Devices.Values))
            {
                if (device != null)
                {
                    // A unit that is listed here and is also reported through DeviceAdded keeps
                    // its empty time, because AddDevice ignores an address that is already listed.
                    AddDevice(device.Address, device.DeviceType, "");
                }
            }
            _listView.EndUpdate();
        }

        /// <summary>
        /// Inserts a row at its place by address; an address already listed is left as it is.
        /// </summary>
        private void AddDevice(int address, string deviceType, string foundTime)
        {
            int index = 0;
            foreach (ListViewItem listed in _listView.Items)
            {
                int listedAddress = (int)listed.Tag;
                if (listedAddress == address)
                {
                    return;
                }
                // Example: with 3 and 10 listed, adding 5 passes 3 (index 1), stops at 10 and
                // inserts at index 1; adding 10 again returns before any insert.
                if (listedAddress > address)
                {
                    break;
                }
                index++;
            }

            // With X2 the address has at least two hex digits, so 5 shows as 05 and 300 as 12C.
            ListViewItem item = new ListViewItem(new string[] { address.ToString("X2"), address.ToString(), deviceType ?? "", foundTime });
            item.Tag = address;
            _listView.Items.Insert(index, item);
        }
        #endregion

        #region Component layout
        private void InitializeComponent()
        {
            LocalText text = LocalText.GetInstance();

            _listView = new ListView();
            _hexColumn = new ColumnHeader();
            _decimalColumn = new ColumnHeader();
            _deviceTypeColumn = new ColumnHeader();
            _foundTimeColumn = new ColumnHeader();
            SuspendLayout();

            _hexColumn.Text = text.GetAppText("DlgTracking_AddressHexCol");
            _hexColumn.Width = 90;
            _decimalColumn.Text = text.GetAppText("DlgTracking_AddressDecCol");
            _decimalColumn.Width = 90;
            _deviceTypeColumn.Text = text.GetAppText("DlgTracking_DeviceTypeCol");
            _deviceTypeColumn.Width = 130;
            _foundTimeColumn.Text = text.GetAppText("DlgTracking_FoundTimeCol");
            _foundTimeColumn.Width = 100;

            _listView.Columns.AddRange(new ColumnHeader[] { _hexColumn, _decimalColumn, _deviceTypeColumn, _foundTimeColumn });
            _listView.Dock = DockStyle.Fill;
            _listView.FullRowSelect = true;
            _listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            _listView.View = System.Windows.Forms.View.Details;

            ClientSize = new Size(440, 280);
            Controls.Add(_listView);
            ShowInTaskbar = false;
            Text = text.GetAppText("DlgTracking_Title");
            FormClosed += new FormClosedEventHandler(TrackingDetect_FormClosed);
            ResumeLayout(false);
        }
        #endregion

        #region event
        private void DeviceUnitService_DeviceAdded(object sender, DeviceAddedEventArgs e)
        {
            // Read on the reporting thread, right after the service added the unit.
            DeviceUnitService service = ServiceManager.DeviceUnitService;
            // If the service no longer has the address, the type column stays empty.
            string deviceType = service.HasDevice(e.Address) ? service.GetDeviceUnit(e.Address).DeviceType : "";
            string foundTime = e.TimeStamp.ToString("HH:mm:ss");

            // Without a handle BeginInvoke cannot be used, so a report that comes before
            // CreateHandle or after disposal is dropped.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new Action<int, string, string>(AddDevice), e.Address, deviceType, foundTime);
                }
                catch (InvalidOperationException)
                {
                    // Closed meanwhile.
                }
            }
            else
            {
                AddDevice(e.Address, deviceType, foundTime);
            }
        }

        private void TrackingDetect_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The flag limits this to one removal, matching the single subscription that
            // Initialize allows.
            if (_isSubscribed)
            {
                ServiceManager.DeviceUnitService.DeviceAdded -= new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
                _isSubscribed = false;
            }
        }
        #endregion
    }
}
