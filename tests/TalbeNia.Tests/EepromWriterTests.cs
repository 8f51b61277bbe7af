/*
 * Drives the EEPROM writer window as a user would. InWriter opens it from the ribbon's EEPROM
 * Writer tool, runs a job on it once it is shown, closes it and rethrows whatever the job threw.
 * Jobs reach the window's private controls by reflection, choose the port whose name ends in ttyS
 * plus Units.Port, and press Start through Connect, which answers every message box with OK and
 * gives the box texts. Outcomes are checked against those texts, looked up by key through
 * LocalText, and against the SND and RCV lines in the window's log. A Units instance must be alive
 * for the port to answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using TalbeNia.Shared;
using TalbeNia.View;
using Xunit;

namespace TalbeNia.Tests
{
    public class EepromWriterTests
    {
        /// <summary>
        /// Resolved from the test's startup folder, five folders up to the one that holds Samples,
        /// so it depends on where the build puts the tests.
        /// </summary>
        private static readonly string SamplePath = Path.GetFullPath(Path.Combine(Application.StartupPath, "../../../../../Samples/EEPROM_Sample.txt"));

        private static string Text(string key)
        {
            // Gives the program's text for the key, so the assertions match whatever language
            // those texts are in.
            return LocalText.GetInstance().GetAppText(key);
        }

        /// <summary>
        /// Opens the writer from the ribbon, runs the job on it while it is shown, then closes it.
        /// </summary>
        private static void InWriter(Action<EepromWriterView> job)
        {
            App.Start();
            Exception failure = null;
            bool started = false;
            App.WhileShown<EepromWriterView>(view =>
            {
                // The job shows modal dialogs and waits, and the timer behind WhileShown can tick
                // again before the window is marked handled; started keeps the job from running
                // twice.
                if (started) return false;
                started = true;
                try
                {
                    job(view);
                }
                catch (Exception e)
                {
                    // Caught so the window is still closed and the click can return; the exception
                    // is rethrown afterwards on the test thread.
                    failure = e;
                }
                ((Form)view).Close();
                return true;
            }, () => App.Click("EEPROM Writer"));
            // Capture keeps the job's own stack trace when rethrowing.
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private static void ChooseUnitsPort(EepromWriterView view)
        {
            ComboBox ports = (ComboBox)App.Field(view, "_comboBox_ComPort");
            // Single fails the test unless exactly one listed port ends in ttyS followed by
            // Units.Port.
            ports.SelectedItem = ports.Items.Cast<string>().Single(p => p.EndsWith("ttyS" + Units.Port));
        }

        /// <summary>
        /// Presses Connect and answers the boxes, until the log tells the outcome when a wait is asked.
        /// </summary>
        private static List<string> Connect(EepromWriterView view, bool wait = true)
        {
            // The timer answers Start's message boxes with OK while the click runs. With wait set,
            // the call then waits up to 20 s for EEPROM Writing in the log; a timeout here fails
            // nothing, because the tests judge by the box texts.
            return App.Answering(DialogResult.OK, () =>
            {
                ((Button)App.Field(view, "_button_Start")).PerformClick();
                if (wait) TestData.WaitUntil(() => Log(view).Contains("EEPROM Writing"), 20000);
            });
        }

        private static string Log(EepromWriterView view)
        {
            return ((RichTextBox)App.Field(view, "_richTextBox")).Text;
        }

        /// <summary>
        /// Opens the file as the user does, through Open File and its dialog.
        /// </summary>
        private static void OpenFile(EepromWriterView view, string path)
        {
            // Reaches the dialog's own form, file name box and Open button by the private fields
            // form, fileNameComboBox and openSaveButton, fills in the path and presses Open; the
            // handler skips every other form the timer sees.
            FileDialog dialog = (FileDialog)App.Field(view, "_openFileDialog");
            App.WhileShown<Form>(form =>
            {
                if (form != App.Field(dialog, "form")) return false;
                ((ComboBox)App.Field(dialog, "fileNameComboBox")).Text = path;
                ((Button)App.Field(dialog, "openSaveButton")).PerformClick();
                return true;
            }, () => ((Button)App.Field(view, "_button_OpenFile")).PerformClick());
        }

        [Fact]
        public void SampleOpenedAndWrittenTheUnitEchoesWhatItStoredAndReportsSuccess()
        {
            List<string> texts = null;
            string log = null;
            using (new Units())
            {
                InWriter(view =>
                {
                    OpenFile(view, SamplePath);
                    ChooseUnitsPort(view);

                    texts = Connect(view);
                    log = Log(view);
                });
            }

            Assert.Contains(texts, t => t.EndsWith(Text("DlgEEPROMWriter_MsgWritingSucceeded")));
            Assert.Contains("SND: 32 F1 C8 9E C3", log);
            // Each echo: 32 C8 F1 AE, the offset, then the six bytes the unit stored, last first.
            byte[] stored = log.Split('\n').Where(l => l.StartsWith("RCV: 32 C8 F1 AE") && l[18] == '1').Distinct()
                .SelectMany(l => l.Substring(23, 17).Split(' ').Reverse().Select(h => Convert.ToByte(h, 16))).ToArray();
            // Two distinct echoes of six bytes each, in log order.
            Assert.Equal(new byte[] { 18, 16, 3, 92, 200, 12, 115, 38, 2, 60, 212, 0 }, stored);
        }

        [Fact]
        public void FileWithAWrongChecksumEndsInTheFailureMessage()
        {
            string path = Path.Combine(TestData.NewFolder(), "wrong.txt");
            // The Checksum row holds 1, while the listing test shows 238 beside a Model code of
            // 18, so the write must end in failure.
            File.WriteAllText(path, "0\tModel code\t18\n1\tChecksum\t1\n");
            List<string> texts = null;
            using (new Units())
            {
                InWriter(view =>
                {
                    // The list is loaded and the file name is set directly, without the Open File
                    // dialog.
                    view.SetWriteEEPROMDataList(path);
                    view.OpenFileName = path;
                    ChooseUnitsPort(view);
                    texts = Connect(view);
                });
            }

            Assert.Contains(texts, t => t.EndsWith(Text("DlgEEPROMWriter_MsgWritingFailed")));
        }

        [Fact]
        public void LoaderReadsTheSampleLinesIntoTheWriteList()
        {
            InWriter(view =>
            {
                // Every sample line after the header must come back as Addr, Name and Value joined
                // by tabs, in file order.
                Assert.True(view.SetWriteEEPROMDataList(SamplePath));

                IEnumerable<string> listed = ((ArrayList)App.Field(view, "_writeDataList")).Cast<WriteEEPROMData>().Select(d => d.Addr + "\t" + d.Name + "\t" + d.Value);
                Assert.Equal(File.ReadAllLines(SamplePath).Skip(1), listed);
            });
        }

        [Fact]
        public void OpenedFileIsListedPastBlankAndCommentLinesAndWithoutAddressZeroListsNothing()
        {
            string folder = TestData.NewFolder();
            string blanks = Path.Combine(folder, "blanks.txt");
            // A header, a Model code of 18, a line starting with a semicolon, a Checksum of 0 and
            // a blank line; only the two data rows are listed.
            File.WriteAllText(blanks, "Addr\tName\tValue\n0\tModel code\t18\n; the checksum follows\n1\tChecksum\t0\n\n");
            string noZero = Path.Combine(folder, "nozero.txt");
            File.WriteAllText(noZero, "Addr\tName\tValue\n1\tChecksum\t1\n");
            InWriter(view =>
            {
                ListView list = (ListView)App.Field(view, "_listView");
                OpenFile(view, blanks);
                // The fifth column shows 18 and 238, so the listed checksum is not the 0 from the
                // file.
                Assert.Equal(new[] { "18", "238" }, list.Items.Cast<ListViewItem>().Select(item => item.SubItems[4].Text));
                OpenFile(view, noZero);
                // A file with no address 0 leaves the list empty, without the rows of the file
                // opened before it.
                Assert.Empty(list.Items);
            });
        }

        [Fact]
        public void ConnectWarnsWithoutAFileAndWhenThePortWillNotOpen()
        {
            List<string> noFile = null, noPort = null;
            // Made outside a using block so the job can dispose it halfway; setting it to null
            // keeps the finally from disposing it twice.
            Units units = new Units();
            try
            {
                InWriter(view =>
                {
                    ChooseUnitsPort(view);
                    // The first press has no file chosen while the unit is there, and the second
                    // has a file but no unit, so each warning has one cause.
                    noFile = Connect(view, false);
                    view.OpenFileName = SamplePath;
                    units.Dispose();
                    units = null;
                    noPort = Connect(view, false);
                });
            }
            finally
            {
                units?.Dispose();
            }

            Assert.Contains(noFile, t => t.EndsWith(Text("DlgEEPROMWriter_MsgSelectFile")));
            Assert.Contains(noPort, t => t.EndsWith(Text("GeneralMsg_CheckCommunication")));
        }

        [Fact]
        public void UnitThatStopsAnsweringEndsInTheFailureMessageAtTheRetryLimit()
        {
            string path = Path.Combine(TestData.NewFolder(), "long.txt");
            File.WriteAllLines(path, Enumerable.Range(0, 600).Select(i => i + "\tItem\t" + i % 256));
            List<string> texts = null;
            using (Units units = new Units())
            {
                InWriter(view =>
                {
                    view.SetWriteEEPROMDataList(path);
                    view.OpenFileName = path;
                    ChooseUnitsPort(view);
                    Button start = (Button)App.Field(view, "_button_Start");
                    texts = App.Answering(DialogResult.OK, () =>
                    {
                        start.PerformClick();
                        Assert.True(TestData.WaitUntil(() => Log(view).Contains("RCV: 32 C8 F1 AE 01")));
                        // Stops the unit once the first echo with offset 01 is logged, so the
                        // write is under way when the unit stops answering.
                        units.Signal("STOP");
                        try
                        {
                            // The echoes already on their way come in first.
                            TestData.WaitUntil(() => false, 500);
                            // The limit is 100 resends a second apart: start at it rather than wait.
                            typeof(EepromWriterView).GetField("_retry", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, 100);
                            // Waits until Start reads Connect again, which the test takes as the
                            // writer having given up.
                            TestData.WaitUntil(() => start.Text == Text("Idiom_Connect"), 10000);
                        }
                        finally
                        {
                            // CONT is sent in finally so the unit answers again even if the wait
                            // throws.
                            units.Signal("CONT");
                        }
                    });
                });
            }

            Assert.Contains(texts, t => t.EndsWith(Text("DlgEEPROMWriter_MsgWritingFailed")));
        }

        [Fact]
        public void EchoesLateNowAndThenDoNotAddUpToTheRetryLimit()
        {
            string path = Path.Combine(TestData.NewFolder(), "long.txt");
            // 600 rows; i % 256 keeps each value within a byte.
            File.WriteAllLines(path, Enumerable.Range(0, 600).Select(i => i + "\tItem\t" + i % 256));
            List<string> texts = null;
            using (Units units = new Units())
            {
                InWriter(view =>
                {
                    OpenFile(view, path);
                    ChooseUnitsPort(view);
                    Button start = (Button)App.Field(view, "_button_Start");
                    // _packetNum is read by reflection to see how far the write has come.
                    FieldInfo packet = typeof(EepromWriterView).GetField("_packetNum", BindingFlags.NonPublic | BindingFlags.Instance);
                    texts = App.Answering(DialogResult.OK, () =>
                    {
                        start.PerformClick();
                        Assert.True(TestData.WaitUntil(() => Log(view).Contains("RCV: 32 C8 F1 AE 01")));
                        // As if 100 echoes had come late so far; then two more, each after a resend.
                        typeof(EepromWriterView).GetField("_retry", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, 100);
                        for (int late = 0; late < 2; late++)
                        {
                            // Waits until two more packets have gone through, then holds the unit
                            // for 1.5 s, longer than the second between resends, so each pause
                            // makes the writer resend.
                            int next = (int)packet.GetValue(view) + 2;
                            Assert.True(TestData.WaitUntil(() => (int)packet.GetValue(view) >= next));
                            units.Signal("STOP");
                            TestData.WaitUntil(() => false, 1500);
                            units.Signal("CONT");
                        }
                        // Waits for either outcome: success in the log, or Start back at Connect
                        // after a failure.
                        TestData.WaitUntil(() => Log(view).Contains("EEPROM Writing") || start.Text == Text("Idiom_Connect"), 20000);
                    });
                });
            }

            // The write must succeed even though _retry started at 100 and two more echoes came
            // late, which is what the test name means by late echoes not adding up.
            Assert.Contains(texts, t => t.EndsWith(Text("DlgEEPROMWriter_MsgWritingSucceeded")));
        }
    }
}
