/*
 * Covers recorded link data. It records during a live connection and replays the file with the
 * same decoded values. It also opens files through the real open dialog and the recent list, runs
 * the player controls, connects from a replay, and starts a replay from the command line.
 * Recording writes small plain recordings, Values collects what the link decodes, and
 * OpenThroughDialog fills in the file dialog by reflection. Tests that open a replay finish with
 * EndReplay, so later tests find the ribbon as it was at launch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Microsoft.Win32;
using TalbeNia.Controller;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.View;
using Xunit;

namespace TalbeNia.Tests
{
    public class ReplayTests
    {
        /// <summary>
        /// Built from the second backslash-separated part of recordDirectory, the same way
        /// StartTests builds the Locale key.
        /// </summary>
        private static readonly string RecentKey = "Software\\" + FilePathName.recordDirectory.Split('\\')[1] + "\\Recently";

        private static string Text(string key)
        {
            return LocalText.GetInstance().GetAppText(key);
        }

        /// <summary>
        /// A plain recording of indoor unit 05, one frame a second from 10:00:00.
        /// </summary>
        private static string Recording(int seconds)
        {
            // Writes seconds + 1 frames at offsets 0 to seconds. For example, Recording(60) holds
            // 61 frames from 10:00:00 to 10:01:00. Each call writes to a new folder.
            return TestData.WritePlainRecording(TestData.NewFolder(), "VRF_S", DateTime.Today.AddHours(10), Enumerable.Range(0, seconds + 1)
                .Select(s => new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(s), TestData.IndoorFrame())).ToList());
        }

        /// <summary>
        /// The values the link decodes while the action runs, as "address ID value", in order.
        /// </summary>
        private static List<string> Values(Action action)
        {
            List<string> values = new List<string>();
            // Formats each decoded entity as sender address, ID and data, separated by spaces, so
            // live and replayed runs can be compared as text.
            EventHandler<DataEntityEventArgs> onEntity = (s, e) => values.Add(e.DataEntity.SenderAddress + " " + e.DataEntity.ID + " " + e.DataEntity.Data);
            ServiceManager.CommunicationService.EntityReceived += onEntity;
            try
            {
                action();
            }
            finally
            {
                // Removed in finally, so a failing action does not leave a handler adding to a
                // finished test's list.
                ServiceManager.CommunicationService.EntityReceived -= onEntity;
            }
            return values;
        }

        /// <summary>
        /// Presses "Open Record File", chooses the file in the open dialog and says yes to closing
        /// what runs; gives the folder the dialog started in.
        /// </summary>
        private static string OpenThroughDialog(string path)
        {
            string startFolder = null;
            // Yes answers the question about closing what is running. WhileShown hands each form
            // that opens to the callback until the callback returns true.
            App.Answering(DialogResult.Yes, () => App.WhileShown<Form>(form =>
            {
                // Returning false skips forms other than the file dialog's, such as the question
                // box.
                if (form.GetType().Name != "DialogForm") return false;
                // The dialog form's "owner" field holds the FileDialog itself, and its start
                // folder is read before the path is typed.
                FileDialog dialog = (FileDialog)App.Field(form, "owner");
                startFolder = dialog.InitialDirectory;
                ((ComboBox)App.Field(dialog, "fileNameComboBox")).Text = path;
                ((Button)App.Field(dialog, "openSaveButton")).PerformClick();
                return true;
            }, () => App.Click("Open Record File")));
            return startFolder;
        }

        private static void ClickRecent(string path)
        {
            // Single requires the path to be in the list exactly once.
            ListToolItem item = ((ListTool)App.Tool("Recently used list")).ListToolItems.Single(i => i.Key == path);
            App.Answering(DialogResult.Yes, () => App.Click("Recently used list", item));
        }

        private static string[] RecentList()
        {
            return ((ListTool)App.Tool("Recently used list")).ListToolItems.Select(i => i.Key).ToArray();
        }

        private static string[] RecentInRegistry()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RecentKey))
            {
                // Keeps only values whose names start with "Recently", ordered by name, and skips
                // empty ones. The key must exist or the using statement gets null.
                return key.GetValueNames().Where(n => n.StartsWith("Recently")).OrderBy(n => n)
                    .Select(n => (string)key.GetValue(n)).Where(v => v != "").ToArray();
            }
        }

        private static bool ReplayTabShown(MainFrame frame)
        {
            RibbonTab tab = frame._uiRibbonManager.Ribbon.Tabs["Replay"];
            // Visible alone is not enough: opening a replay must also select the tab.
            return tab.Visible && frame._uiRibbonManager.Ribbon.SelectedTab == tab;
        }

        /// <summary>
        /// Ends the replay as the next link or replay would, and puts back the launch state of the
        /// tools the replay enabled, which EndReplay leaves, for the tests after.
        /// </summary>
        private static void EndReplay()
        {
            // Called in finally blocks, so it also runs after a test that failed before any replay
            // opened.
            App.Ribbon.EndReplay();
            App.Tool("RawdataViewer").SharedProps.Enabled = false;
            App.Tool("Auto Start Up Result").SharedProps.Enabled = false;
        }

        [Fact]
        public void RecordingMadeWhileConnectedReplaysWithTheSameValuesAndTheRawDataViewerShowsTheFrames()
        {
            App.Start();
            // A record folder of its own: a backup started in the second another started in
            // would append to that one's file.
            string recordFolder = ServiceManager.ConfigService.GetRecordFolderPath();
            // A fresh folder, so the single .dvr and .xlsx found later can only come from this
            // run.
            string folder = TestData.NewFolder();
            ServiceManager.ConfigService.SetRecordFolderPath(folder);
            // An interval of 1 lets the Excel record write its workbook within the test. The
            // configured value is restored in finally.
            ServiceManager.ExcelRecordService.Interval = 1;
            List<string> live;
            try
            {
                using (new Units())
                {
                    live = Values(() =>
                    {
                        // The auto-record setting is on by default: Connect starts the backup.
                        MonitoringTests.Connect();
                        // The caption switches to the stop text once the backup is running.
                        Assert.Equal(Text("MenuBackup_Network_Start_End"), App.Tool("Start Backup").SharedProps.Caption);
                        App.Click("RawdataViewer");
                        // The raw data viewer's list belongs to a controller held privately by the
                        // ribbon.
                        ListBox lines = (ListBox)App.Field(App.Field(App.Ribbon, "_rawDataViewController"), "_listBox");
                        Assert.True(TestData.WaitUntil(() => lines.Items.Count > 20));
                        // Each line is a time with hundredths, two spaces, then 11 hex bytes
                        // separated by single spaces.
                        Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d  [0-9A-F]{2}( [0-9A-F]{2}){10}$", (string)lines.Items[0]);
                        App.Click("RawdataViewer");
                        // Closing the viewer empties its list.
                        Assert.Empty(lines.Items);
                        MonitoringTests.Disconnect();
                    });
                }
                Assert.Equal(Text("MenuBackup_Network_Start"), App.Tool("Start Backup").SharedProps.Caption);
                // Here the desktop's opener cannot be reached, so "Open directory" warns.
                Assert.Contains(App.Answering(DialogResult.OK, () => App.Click("Open directory")), t => t.Contains(Text("MenuBackup_Directory_Open_ErrorExplorer")));
            }
            finally
            {
                ServiceManager.ConfigService.SetRecordFolderPath(recordFolder);
                ServiceManager.ExcelRecordService.Interval = ServiceManager.ConfigService.GetExcelRecordInterval();
            }
            // Single, together with the check below, requires exactly one recording and one
            // workbook anywhere under the folder.
            string record = Directory.GetFiles(folder, "*.dvr", SearchOption.AllDirectories).Single();
            Assert.Single(Directory.GetFiles(folder, "*.xlsx", SearchOption.AllDirectories));

            // Set by the ReplayFinished handler and polled from the test thread.
            bool finished = false;
            EventHandler<BoolEventArgs> onFinished = (s, e) => finished = true;
            ServiceManager.CommunicationService.ReplayFinished += onFinished;
            List<string> replayed = Values(() =>
            {
                Assert.True(ServiceManager.ReplayService.Open(record));
                Assert.True(TestData.WaitUntil(() => finished));
                // A condition that is never true simply waits out the timeout, so entities decoded
                // just after ReplayFinished are still collected.
                TestData.WaitUntil(() => false, 300);
            });
            ServiceManager.CommunicationService.ReplayFinished -= onFinished;
            ServiceManager.ReplayService.Close();

            Assert.True(replayed.Count > 20);
            // The replayed values must appear as an unbroken run inside the live ones. Newlines on
            // both ends keep matches to whole lines, so "01 X 1" cannot match inside "01 X 10".
            Assert.Contains("\n" + string.Join("\n", replayed) + "\n", "\n" + string.Join("\n", live) + "\n");
        }

        [Fact]
        public void RecentListKeepsItsOrderAndDropsAMissingFile()
        {
            App.Start();
            string[] records = { Recording(60), Recording(60), Recording(60) };
            try
            {
                OpenThroughDialog(records[0]);
                Assert.True(ReplayTabShown(App.Frame));
                // The second open starts in the first file's folder, so the dialog remembers the
                // last folder it used.
                Assert.Equal(Path.GetDirectoryName(records[0]), OpenThroughDialog(records[1]));
                OpenThroughDialog(records[2]);
                // The newest file comes first. Take(3) ignores older entries left by earlier
                // tests.
                Assert.Equal(new[] { records[2], records[1], records[0] }, RecentList().Take(3));

                File.Delete(records[1]);
                // Clicking records[0] after records[1] is deleted moves records[0] to the front
                // and drops the missing records[1]. The registry then starts with records[0] and
                // records[2].
                ClickRecent(records[0]);

                Assert.True(ReplayTabShown(App.Frame));
                Assert.Equal(new[] { records[0], records[2] }, RecentInRegistry().Take(2));
            }
            finally
            {
                EndReplay();
            }
        }

        [Fact]
        public void InvalidRecordingIsRefusedAndLeavesTheRecentList()
        {
            App.Start();
            string record = Recording(60);
            try
            {
                OpenThroughDialog(record);
                // The replay still holds the file: another, not a recording, takes its place.
                File.Delete(record);
                File.WriteAllText(record, "not a recording");

                // A file that is no longer a valid recording is refused, and the entry is removed
                // from both the ribbon list and the registry.
                ClickRecent(record);
                Assert.DoesNotContain(record, RecentList());
                Assert.DoesNotContain(record, RecentInRegistry());
                // Opening the same file through the dialog is refused too, without adding it back,
                // and the link stays closed.
                OpenThroughDialog(record);
                Assert.DoesNotContain(record, RecentList());
                Assert.Equal(CommunicationStatus.Closed, ServiceManager.CommunicationService.Status);

                // A start date key with no value is no start date.
                string noDate = Recording(1);
                // Cuts the line down to the bare key, removing the "=" and the date after it.
                File.WriteAllText(noDate, Regex.Replace(File.ReadAllText(noDate), "StartDateStamp=.*", "StartDateStamp"));
                OpenThroughDialog(noDate);
                Assert.DoesNotContain(noDate, RecentList());
            }
            finally
            {
                EndReplay();
            }
        }

        [Fact]
        public void PlayerPausesSeeksStepsTheSpeedFromOneToSixteenAndStopsAtTheEnd()
        {
            App.Start();
            RecordPlayer player = (RecordPlayer)App.Tool("ReplayControlContainer").Control;
            Button play = (Button)App.Field(player, "_playButton");
            TrackBar seekBar = (TrackBar)App.Field(player, "_seekBar");
            Label time = (Label)App.Field(player, "_timeLabel");
            try
            {
                OpenThroughDialog(Recording(60));
                // The seek bar's range comes from the recording's length, so waiting past 40 means
                // position 40 is valid.
                Assert.True(TestData.WaitUntil(() => seekBar.Maximum > 40));
                // Opening starts playback, so this first press pauses it.
                play.PerformClick();
                Assert.Equal(CommunicationStatus.Pause, ServiceManager.CommunicationService.Status);

                seekBar.Value = 40;
                // Setting Value does not raise Scroll, so OnScroll is invoked by reflection to run
                // the player's seek handler.
                typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(seekBar, new object[] { EventArgs.Empty });
                // Resumes playback from the new position, which the time label shows as 10:00:40.
                play.PerformClick();
                Assert.True(TestData.WaitUntil(() => time.Text.StartsWith("10:00:40")));

                // Speed down brings the label to 1x. Five presses of speed up then bring it to
                // 16x.
                App.Click("SpeedDown");
                Assert.Equal("1x", App.Tool("SpeedLabel").SharedProps.Caption);
                for (int i = 0; i < 5; i++) App.Click("SpeedUp");
                Assert.Equal("16x", App.Tool("SpeedLabel").SharedProps.Caption);
                // The 20 seconds left would outlast the wait at 1x.
                Assert.True(TestData.WaitUntil(() => !player.IsPlayOn && play.Text == Text("RecordPlayer_PlayBtn")));
            }
            finally
            {
                EndReplay();
            }
        }

        [Fact]
        public void ConnectFromAReplayAsksForAProjectOrConnectsWithTheChosenOne()
        {
            App.Start();
            // As a start with no project saved.
            App.Ribbon.SelectedProject = null;
            using (new Units())
            {
                try
                {
                    OpenThroughDialog(Recording(60));
                    // With no project chosen, Connect from a replay asks for a device or project
                    // instead of connecting.
                    Assert.Contains(App.Answering(DialogResult.Yes, () => App.Click("Connect")), t => t.Contains(Text("MainMenu_MsgSelectDevice")));

                    // A chosen project other than the recording's is the one connected.
                    App.DropDown("Open Project");
                    // VRF_HR differs from the recording's VRF_S, so the project connected
                    // afterwards shows which one was used.
                    App.Click("VRF_HR");
                    OpenThroughDialog(Recording(60));
                    // Points the link at the simulated units opened by the Units scope.
                    ServiceManager.ConfigService.SelectedPort = Units.Port;
                    App.Answering(DialogResult.Yes, () => App.Click("Connect"));
                    Assert.Equal(CommunicationStatus.Connected, ServiceManager.CommunicationService.Status);
                    Assert.Equal("VRF_HR", ServiceManager.CurrentProject.Key);
                    MonitoringTests.Disconnect();
                }
                finally
                {
                    EndReplay();
                }
            }
        }

        [Fact]
        public void RecordingGivenOnTheCommandLineReplaysFromTheStart()
        {
            App.Start();
            string record = Recording(60);
            bool replayed = false;
            Exception error = null;
            // A program of its own, built as Program.Main builds it for a valid recording, on a
            // thread of its own since the controller names its thread; closing it ends the replay.
            // It builds the services anew: the shared program's are put back after.
            FieldInfo[] fields = typeof(ServiceManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static);
            // Saves every private static field of ServiceManager, because the new MainController
            // builds the services again.
            object[] shared = fields.Select(f => f.GetValue(null)).ToArray();
            Thread thread = new Thread(() =>
            {
                try
                {
                    // The new thread has no synchronization context of its own, so one for Windows
                    // Forms is installed before any form is made.
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    MainFrame frame = new MainFrame();
                    new MainController(frame, record);
                    frame.Show();
                    // Read right after Show. The replay must already be communicating, with its
                    // tab shown and selected.
                    replayed = ReplayTabShown(frame) && ServiceManager.CommunicationService.Status == CommunicationStatus.Communicating;
                    // Closing the frame ends the replay, so no replay is left running on the
                    // shared services.
                    frame.Close();
                }
                catch (Exception e)
                {
                    // Kept and asserted on the test thread, since an assert thrown on this thread
                    // would not fail the test.
                    error = e;
                }
            });
            // Windows Forms needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // Puts back every saved service field, so later tests use the shared program's
            // services again.
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i].SetValue(null, shared[i]);
            }

            Assert.Null(error);
            Assert.True(replayed);
            // Starting a replay from the command line also puts the file at the top of the recent
            // list.
            Assert.Equal(record, RecentInRegistry().First());
        }
    }
}
