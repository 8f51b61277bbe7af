/*
 * Drives the running app's remote-controller window against simulated units and checks what it
 * sends and what it shows. Controller and view are private fields, reached by reflection through
 * App.Field from the ribbon. Row reads the controller's unit list and IndoorPaneRow reads the
 * first display frame's indoor table. Each test opens a Units scope, connects with
 * MonitoringTests.Connect, toggles the window with App.Click("Controller"), and closes it and
 * disconnects at the end so the next test starts from a disconnected ribbon.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TalbeNia.Controller;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;
using TalbeNia.View;
using Xunit;

namespace TalbeNia.Tests
{
    public class RemoteControlTests
    {
        /// <summary>
        /// Looked up again on each read, so it always follows the ribbon App.Ribbon gives at that
        /// moment.
        /// </summary>
        private static RemoconController Remocon
        {
            get { return (RemoconController)App.Field(App.Ribbon, "_remoconController"); }
        }

        private static RemoconView View
        {
            get { return (RemoconView)App.Field(Remocon, "_remoconView"); }
        }

        /// <summary>
        /// Power, mode, set temperature and fan of a unit as the remote controller's list shows them.
        /// </summary>
        private static string Row(string address)
        {
            // A unit not yet listed gives an empty string, so a WaitUntil condition stays false
            // until the row arrives instead of throwing.
            ListViewItem item = View._uiUnitList.Items[address];
            // Sub-items 1 to 4 are joined with single spaces, giving text such as "On Cool 24
            // Middle".
            return item == null ? "" : string.Join(" ", Enumerable.Range(1, 4).Select(i => item.SubItems[i].Text));
        }

        private static DataRow IndoorPaneRow(string address)
        {
            // Takes the first child of the first display frame as the indoor table. Single throws
            // if the address in column 0 is missing or appears twice.
            ColumnTableGadget indoor = (ColumnTableGadget)ServiceManager.DisplayService.Frames.Cast<GadgetFrame>().First().ChildGadgets[0];
            return indoor.DataSource.Rows.Cast<DataRow>().Single(r => (string)r[0] == address);
        }

        [Fact]
        public void TwoSelectedUnitsGetAFrameEachAndShowTheirNewState()
        {
            using (new Units())
            {
                MonitoringTests.Connect();
                try
                {
                    App.Click("Controller");
                    Assert.True(View.Visible);
                    // The simulated units start with 01 on, cooling at 24 with middle fan, and 02
                    // off.
                    Assert.True(TestData.WaitUntil(() => Row("01") == "On Cool 24 Middle" && Row("02") == "Off Auto 22 Auto"));
                    List<byte[]> sent = new List<byte[]>();
                    // Subscribed only after the initial state has shown, so the list holds just
                    // what the call below sends.
                    Remocon.PacketSent += (s, e) => sent.Add(e.Packet);

                    // ExecuteRemocon returns true and sends one packet per address, in list order.
                    // The asserts below compare each packet byte for byte.
                    Assert.True(Remocon.ExecuteRemocon(new ArrayList { "01", "02" }, false, 26, Operation.HEAT, FanSpeed.LOW, true, true));

                    Assert.Equal(new byte[] { 0x32, 0xD0, 0x01, 0xB0, 0x1F, 0x04, 0x5A, 0x04, 0xF4, 0x21, 0x00, 0x00, 0xF1, 0x34 }, sent[0]);
                    Assert.Equal(new byte[] { 0x32, 0xD0, 0x02, 0xB0, 0x1F, 0x04, 0x5A, 0x04, 0xF4, 0x21, 0x00, 0x00, 0xF2, 0x34 }, sent[1]);
                    // Checked after the two indexed packets so that a third, unexpected packet
                    // also fails.
                    Assert.Equal(2, sent.Count);
                    // Unit 02 was off before the call and now shows the same new state as 01.
                    Assert.True(TestData.WaitUntil(() => Row("01") == "On Heat 26 Low" && Row("02") == "On Heat 26 Low"));
                    // The change also reaches the monitoring display, not just the controller's
                    // own list.
                    Assert.True(TestData.WaitUntil(() => IndoorPaneRow("02")[1].ToString() == "On" && IndoorPaneRow("02")[2].ToString() == "Heat"));
                }
                finally
                {
                    // The same button toggles, so a second click closes the window.
                    App.Click("Controller");
                    MonitoringTests.Disconnect();
                }
            }
        }

        [Fact]
        public void NoSelectionWarnsAndSendsNothingAndControllerIsRefusedWithoutLink()
        {
            using (new Units())
            {
                MonitoringTests.Connect();
                try
                {
                    App.Click("Controller");
                    List<byte[]> sent = new List<byte[]>();
                    Remocon.PacketSent += (s, e) => sent.Add(e.Packet);
                    // The cool button is pressed while nothing is selected in the unit list.
                    Button cool = (Button)App.Field(View, "_uiOperCoolButton");

                    // Answering presses OK on each message box and returns their texts. EndsWith
                    // allows text placed before the localized warning.
                    Assert.Contains(App.Answering(DialogResult.OK, () => cool.PerformClick()), t => t.EndsWith(LocalText.GetInstance().GetAppText("DlgRemoteController_SelectIndoor")));
                    Assert.Empty(sent);
                    // Closes the window inside the try, because the finally block here only
                    // disconnects.
                    App.Click("Controller");
                }
                finally
                {
                    MonitoringTests.Disconnect();
                }
            }

            // After disconnecting, the tool is disabled again. It is enabled by hand so the click
            // reaches the controller's own link check.
            App.Tool("Controller").SharedProps.Enabled = true;
            // Without a link, the click warns with the network error and does not open the window.
            Assert.Contains(App.Answering(DialogResult.OK, () => App.Click("Controller")), t => t.EndsWith(LocalText.GetInstance().GetAppText("MenuAddOn_Tools_Controller_NetworkError")));
            Assert.False(View.Visible);
            // Puts the tool back in its launch state, disabled, for the tests that follow.
            App.Tool("Controller").SharedProps.Enabled = false;
        }

        [Fact]
        public void TrackingDetectListsTheUnitsOnTheBus()
        {
            using (new Units())
            {
                MonitoringTests.Connect();
                try
                {
                    // Waits until all four simulated units are known, so the dialog lists them
                    // all.
                    Assert.True(TestData.WaitUntil(() => ServiceManager.DeviceUnitService.Devices.Count == 4));
                    App.Click("Tracking Detect");
                    TrackingDetect tracking = Application.OpenForms.OfType<TrackingDetect>().Single();
                    ListView list = (ListView)App.Field(tracking, "_listView");

                    // Each entry is the address text plus sub-item 2, and the list is expected in
                    // this order, with the outdoor unit last.
                    Assert.Equal(new[] { "01 IndoorUnit", "02 IndoorUnit", "05 IndoorUnit", "C8 OutdoorUnit" },
                        list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[2].Text));
                    tracking.Close();
                }
                finally
                {
                    MonitoringTests.Disconnect();
                }
            }
        }
    }
}
