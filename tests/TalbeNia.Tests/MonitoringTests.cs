/*
 * Covers connecting and disconnecting the monitor, the choice of serial port, the saved dock
 * layout and a ribbon tab change. Connect and Disconnect are shared with the other test classes:
 * Connect opens the VRF_S project on Units.Port and answers yes, and both assert the resulting
 * CommunicationStatus. Port listing is steered by WithPortLink, which adds a /dev symbolic link
 * for the body's duration so SerialPort.GetPortNames reports a chosen name. Dock panes and toolbar
 * state are read straight from App.Frame's fields and by reflection.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;
using Xunit;

namespace TalbeNia.Tests
{
    public class MonitoringTests
    {
        /// <summary>
        /// Chooses the standard project and the stand-in's port, then presses Connect and says yes.
        /// </summary>
        internal static void Connect()
        {
            App.Start();
            App.DropDown("Open Project");
            App.Click("VRF_S");
            ServiceManager.ConfigService.SelectedPort = Units.Port;
            App.Answering(DialogResult.Yes, () => App.Click("Connect"));
            Assert.Equal(CommunicationStatus.Connected, ServiceManager.CommunicationService.Status);
        }

        internal static void Disconnect()
        {
            // The tool is clicked by its key because its caption reads Disconnect while connected.
            App.Click("MenuHome_SerialPort_Connect");
            Assert.Equal(CommunicationStatus.Closed, ServiceManager.CommunicationService.Status);
        }

        private static ColumnTableGadget IndoorTable()
        {
            // The indoor table is taken as the first child of the first frame, in the order the
            // display service built them.
            return (ColumnTableGadget)ServiceManager.DisplayService.Frames.Cast<GadgetFrame>().First().ChildGadgets[0];
        }

        private static PropertyInfo PaneSize
        {
            // Both public and non-public flags are given, so the Size property is found whatever
            // its access.
            get { return typeof(DockableControlPane).GetProperty("Size", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance); }
        }

        /// <summary>
        /// Runs the action with /dev/name listed as a serial port: a link to nowhere, made unless the
        /// name is present and removed after (CI drops such links that a killed run leaves).
        /// </summary>
        private static void WithPortLink(string name, Action action)
        {
            string path = "/dev/" + name;
            // The link is made only when the name is not already listed, and only a link made here
            // is removed, so an existing port of that name is left alone.
            bool made = !SerialPort.GetPortNames().Contains(path);
            // The link points at a path that does not exist, so the name is listed but nothing can
            // be opened through it.
            if (made) Process.Start("ln", "-s /nonexistent/" + name + " " + path).WaitForExit();
            try
            {
                action();
            }
            finally
            {
                // rm runs in finally, so the link is removed even when the action throws.
                if (made) Process.Start("rm", "-f " + path).WaitForExit();
            }
        }

        [Fact]
        public void ConnectShowsTheUnitsAndTheirChangingValuesThenDisconnectCloses()
        {
            using (new Units())
            {
                Connect();
                try
                {
                    Assert.True(TestData.WaitUntil(() => ServiceManager.DeviceUnitService.Devices.Count == 4));
                    // Addresses 1, 2 and 5 fill the indoor table's three rows below, and 200 is
                    // the outdoor unit.
                    Assert.Equal(new[] { 1, 2, 5, 200 }, ServiceManager.DeviceUnitService.Devices.Keys.OrderBy(a => a));
                    Assert.Equal("Indoor units", App.Frame._ultraDockManager.ControlPanes["IndoorFrame"].Text);
                    ColumnTableGadget indoor = IndoorTable();
                    Assert.Equal(3, indoor.DataSource.Rows.Count);
                    string firstRoomTemperature = indoor.DataSource.Rows.Cast<System.Data.DataRow>().Single(r => (string)r[0] == "01")[5].ToString();
                    // Column 5 of row "01" must change from its first reading, which shows that
                    // updates keep arriving after the rows appear.
                    Assert.True(TestData.WaitUntil(() => indoor.DataSource.Rows.Cast<System.Data.DataRow>().Single(r => (string)r[0] == "01")[5].ToString() != firstRoomTemperature));
                    Assert.Equal("On", indoor.DataSource.Rows.Cast<System.Data.DataRow>().Single(r => (string)r[0] == "01")[1].ToString());

                    // While connected, status bar panel 6 and the Controller and Report Wizard
                    // tools are on, Open Project is off, and the Connect caption reads Disconnect.
                    // The block after finally checks the reverse.
                    Assert.True(App.Frame._statusBar.Panels[6].Enabled);
                    Assert.True(App.Tool("Controller").SharedProps.Enabled);
                    Assert.True(App.Tool("Report Wizard").SharedProps.Enabled);
                    Assert.False(App.Tool("Open Project").SharedProps.Enabled);
                    Assert.Equal(LocalText.GetInstance().GetAppText("Idiom_Disconnect"), App.Tool("Connect").SharedProps.Caption);
                }
                finally
                {
                    Disconnect();
                }

                Assert.False(App.Frame._statusBar.Panels[6].Enabled);
                Assert.False(App.Tool("Controller").SharedProps.Enabled);
                Assert.True(App.Tool("Open Project").SharedProps.Enabled);
                Assert.Equal(LocalText.GetInstance().GetAppText("Idiom_Connect"), App.Tool("MenuHome_SerialPort_Connect").SharedProps.Caption);
            }
        }

        [Fact]
        public void ConnectRefusesWithoutProjectWithAMissingPortAndWithAPortThatWillNotOpen()
        {
            App.Start();
            // Clearing CurrentProject makes Connect refuse with the select-device message before
            // any port is tried.
            ServiceManager.CurrentProject = null;
            Assert.Contains(App.Answering(DialogResult.OK, () => App.Click("Connect")), t => t.Contains(LocalText.GetInstance().GetAppText("MainMenu_MsgSelectDevice")));

            App.DropDown("Open Project");
            App.Click("VRF_S");
            // A port that is not present falls back to the lowest name, which is port 0, "no port",
            // while ttyACM0 is listed: it sorts before every ttyS and ttyUSB name.
            WithPortLink("ttyACM0", () =>
            {
                ServiceManager.ConfigService.SelectedPort = Units.FreePort(1);
                // The absent port therefore resolves to port 0, and Connect reports an invalid
                // port.
                Assert.Contains(App.Answering(DialogResult.Yes, () => App.Click("Connect")), t => t.Contains(LocalText.GetInstance().GetAppText("MainMenu_MsgInvalidPort")));
            });

            using (new Units())
            {
                // Listed, so it is taken, but there is no COM<port> in the program's folder to open.
                int port = Units.FreePort(1);
                WithPortLink("ttyS" + port, () =>
                {
                    ServiceManager.ConfigService.SelectedPort = port;
                    // The failure text names the port as "COM" followed by its number.
                    Assert.Contains(App.Answering(DialogResult.Yes, () => App.Click("Connect")), t => t.Contains("Open error: COM" + port));
                });
            }
            // None of the three refusals leaves the link open.
            Assert.Equal(CommunicationStatus.Closed, ServiceManager.CommunicationService.Status);
        }

        [Fact]
        public void AMissingPortFallsBackToTheFirstListedPort()
        {
            using (new Units())
            {
                // The stand-in's port listed as ttyACM too, which sorts before every ttyS name.
                WithPortLink("ttyACM" + Units.Port, () =>
                {
                    App.Start();
                    App.DropDown("Open Project");
                    App.Click("VRF_S");
                    // The selected port is absent, so the connection goes through the fallback to
                    // ttyACM plus Units.Port, which is the Units port under another name.
                    ServiceManager.ConfigService.SelectedPort = Units.FreePort(1);
                    App.Answering(DialogResult.Yes, () => App.Click("Connect"));
                    Assert.Equal(CommunicationStatus.Connected, ServiceManager.CommunicationService.Status);
                    Disconnect();
                });
            }
        }

        [Fact]
        public void SavedLayoutComesBackWhenTheFramesAreBuiltAndDefaultDisplayResetsIt()
        {
            using (new Units())
            {
                Connect();
                DockableControlPane pane = App.Frame._ultraDockManager.ControlPanes["SystemFrame"];
                // The pane's size is read and then raised by 111 through reflection, and the new
                // value must survive a disconnect and a fresh connect.
                int defaultSize = (int)PaneSize.GetValue(pane);
                PaneSize.SetValue(pane, defaultSize + 111);
                Disconnect();

                Connect();
                // The pane is looked up again instead of reusing the earlier reference, since
                // connecting builds the frames again.
                pane = App.Frame._ultraDockManager.ControlPanes["SystemFrame"];
                Assert.Equal(defaultSize + 111, PaneSize.GetValue(pane));

                App.Click("DefaultDisplay");
                // DefaultDisplay sets the size back to the value first read.
                Assert.Equal(defaultSize, PaneSize.GetValue(App.Frame._ultraDockManager.ControlPanes["SystemFrame"]));
                Disconnect();
            }
        }

        [Fact]
        public void ChangingTheRibbonTabResetsTheSelectionOfTheGadgetEntities()
        {
            App.Start();
            ContainerGadget gadget = new ContainerGadget();
            GadgetEntity entity = new GadgetEntity(new DisplayKEY(1, "CK0001"));
            gadget.AddGadgetValueEntity(entity);
            // The gadget is registered with the display service so that the tab change can reach
            // its entity.
            ServiceManager.DisplayService.AddContainerGadget(gadget);
            entity.Selected = true;

            // OnBeforeRibbonTabSelected is protected on the toolbar manager, so selecting the Help
            // tab is simulated by invoking it through reflection.
            typeof(Infragistics.Win.UltraWinToolbars.UltraToolbarsManager).GetMethod("OnBeforeRibbonTabSelected", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(App.Frame._uiRibbonManager, new object[] { App.Frame._uiRibbonManager.Ribbon.Tabs["Help"] });

            Assert.False(entity.Selected);
        }
    }
}
