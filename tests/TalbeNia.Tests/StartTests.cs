/*
 * Checks the main window after App.Start, and ribbon actions that store settings for the next
 * start: choosing a project, choosing a serial port, changing language, the service unlock in the
 * About box, and Close saving the layout. Shared settings that a test changes, such as user level,
 * locale and the ribbon's link state, are set back at the end for later tests.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.View;
using Xunit;

namespace TalbeNia.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheRibbonTheVersionAndThePortWithLinkToolsDisabled()
        {
            App.Start();

            Assert.StartsWith("Ver. ", App.Frame._statusBar.Panels[2].Text);
            // PortTextAtStart is "COM", a space, and a number that may be negative.
            Assert.Matches("^COM -?[0-9]+$", App.PortTextAtStart);
            Assert.False(App.Frame._uiRibbonManager.Ribbon.Tabs["Replay"].Visible);
            // EnabledAtStart records tool states at launch: tools that need a link start disabled,
            // while the option writer starts enabled.
            Assert.False(App.EnabledAtStart["Controller"]);
            Assert.False(App.EnabledAtStart["RawdataViewer"]);
            Assert.True(App.EnabledAtStart["IndoorOptionWriter"]);
            Assert.True(App.Tool("Recently used list").SharedProps.Visible);
        }

        [Fact]
        public void ChosenProjectBecomesCurrentAndTheNextConfigurationRestoresIt()
        {
            App.Start();
            App.DropDown("Open Project");
            StateButtonTool heatRecovery = (StateButtonTool)App.Tool("VRF_HR");
            // Projects in a category are owned by that category's tool, but SPLIT hangs directly
            // under Open Project.
            Assert.Same(App.Tool("Category_VRF"), heatRecovery.Owner);
            Assert.Same(App.Tool("Open Project"), App.Tool("SPLIT").Owner);

            App.Click("VRF_HR");

            Assert.Equal("VRF_HR", ServiceManager.CurrentProject.Key);
            Assert.True(heatRecovery.Checked);
            Assert.EndsWith("VRF Heat Recovery", App.Frame.Text);
            // A new ConfigurationService reads the saved choice back, so the project survives into
            // the next start.
            Assert.Equal("VRF_HR", new ConfigurationService().GetProjectFromRecentlySaved().Key);
        }

        [Fact]
        public void ChosenPortIsStoredAndShownAndNotExistWarns()
        {
            App.Start();
            // Starts from a different port, so the click below must really change it.
            ServiceManager.ConfigService.SelectedPort = 1;
            using (new Units())
            {
                App.DropDown("Select Port");
                // The list key ends with "ttyS" and the number of the simulated port.
                ListToolItem item = ((ListTool)App.Tool("Port Name")).ListToolItems.Single(i => i.Key.EndsWith("ttyS" + Units.Port));

                App.Click("Port Name", item);

                Assert.Equal(Units.Port, ServiceManager.ConfigService.SelectedPort);
                // The choice is stored in the registry under SetInfo/SerialPort and shown in the
                // fourth status bar panel.
                Assert.Equal(Units.Port, ConfigurationRegistry.GetData("SetInfo", "SerialPort"));
                Assert.Equal(item.Key, App.Frame._statusBar.Panels[3].Text);
            }

            // A port that does not exist warns and leaves the earlier choice in place.
            var texts = App.Answering(DialogResult.OK, () => App.Click("Port Name", new ListToolItem("Not exist")));
            Assert.Contains(texts, t => t.Contains(LocalText.GetInstance().GetAppText("MainMenu_MsgInvalidPort")));
            Assert.Equal(Units.Port, ServiceManager.ConfigService.SelectedPort);
        }

        [Fact]
        public void LanguageChangeIsStoredForTheNextStartAfterTheRestartQuestion()
        {
            App.Start();
            string keyPath = "Software\\" + FilePathName.recordDirectory.Split('\\')[1] + "\\Locale";
            try
            {
                // No answers the restart question, so the program keeps running with the new
                // language only stored.
                var texts = App.Answering(DialogResult.No, () => App.WhileShown<OptionDialog>(dialog =>
                {
                    ((ComboBox)App.Field(dialog, "_languageComboBox")).SelectedIndex = 1;
                    ((Button)App.Field(dialog, "_okButton")).PerformClick();
                    return true;
                }, () => App.Click("Options")));

                Assert.Contains(texts, t => t.Contains(LocalText.GetInstance().GetAppText("MainMenu_ProgramRestart")));
                // Index 1 of the language list is stored as ko-KR.
                Assert.Equal("ko-KR", ConfigurationRegistry.GetLocaleRegistry(keyPath).Name);
                Assert.False(App.Frame.IsDisposed);
            }
            finally
            {
                // Resets the stored locale to the invariant culture for later starts.
                ConfigurationRegistry.SetLocateRegistry(keyPath, CultureInfo.InvariantCulture);
            }
        }

        [Fact]
        public void AboutBoxServiceUnlockMakesTheServiceUser()
        {
            App.Start();
            try
            {
                // The About box shows the version. Its AdvancedUser handler is called directly to
                // perform the unlock.
                App.WhileShown<AboutBox>(about =>
                {
                    Assert.Contains(about.Controls.Cast<Control>(), c => c.Text.Contains(ServiceManager.ConfigService.Version));
                    ((EventHandler)App.Field(about, "AdvancedUser"))(about, EventArgs.Empty);
                    about.Close();
                    return true;
                }, () => App.Click("AboutTalbeNia"));

                Assert.Equal(UserInfo.ServiceCenter, ServiceManager.ConfigService.USER);

                // The unlock sets up the record tools again; each still opens one dialog.
                int dialogs = 0;
                // Counts file dialogs opened by one click and cancels each. Exactly one shows that
                // setting up the record tools again did not hook the click twice.
                App.WhileShown<Form>(form =>
                {
                    if (form.GetType().Name != "DialogForm") return false;
                    dialogs++;
                    ((Button)App.Field(App.Field(form, "owner"), "cancelButton")).PerformClick();
                    return true;
                }, () => App.Click("Open Record File"));
                Assert.Equal(1, dialogs);
            }
            finally
            {
                // Set back to guest so later tests start as an ordinary user.
                ServiceManager.ConfigService.USER = UserInfo.Guest;
            }
        }
    
        [Fact]
        public void CloseSavesTheLayoutAndClosesTheServices()
        {
            using (new Units())
            {
                MonitoringTests.Connect();
                // The layout file is named after the current project and lives under the personal
                // folder.
                string layout = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + FilePathName.settingDirectory + "/VRF_S.layout.xml";
                // Deleted first, so its existence afterwards proves Close wrote it.
                File.Delete(layout);
                // The window stays open for the next tests; its own closing handler still runs first.
                FormClosingEventHandler keepOpen = (s, e) => e.Cancel = true;
                App.Frame.FormClosing += keepOpen;

                App.Click("Close");

                App.Frame.FormClosing -= keepOpen;
                Assert.True(File.Exists(layout));
                // Close also shut the link.
                Assert.Equal(CommunicationStatus.Closed, ServiceManager.CommunicationService.Status);

                // The ribbon of the window kept open goes back to the closed state.
                typeof(Controller.RibbonController).GetMethod("DisconnectWork", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(App.Ribbon, null);
            }
        }
    }
}
