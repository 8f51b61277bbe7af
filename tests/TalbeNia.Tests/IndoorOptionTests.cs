/*
 * Exercises the indoor option writer window against a Units fixture: listing units with their read
 * codes, refusing a malformed code, writing and re-reading a code, addressing, retries, and a port
 * that will not open. InWriter opens the window from the ribbon and runs one job on it and on its
 * controller, found as the target of the view's OptionCodeWriting delegate. It then closes the
 * window and checks that no controller is left subscribed to the link's EntityReceived event.
 * Cells are read by row key, which is the two-digit address, and by column index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using TalbeNia.Controller;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.View;
using Xunit;

namespace TalbeNia.Tests
{
    public class IndoorOptionTests
    {
        /// <summary>
        /// These are the codes units 01 and 02 report when read. BothRead compares against them to
        /// know that the first read has finished.
        /// </summary>
        private const string ProductOf01 = "052637-148596-262738-349506";
        private const string ProductOf02 = "083940-151627-293041-352637";
        private const string InstallationOf01 = "073849-150617-283940-351627";

        /// <summary>
        /// Opens the writer from the ribbon on the stand-in's port, runs the job once on its window
        /// and the controller behind it, then closes the window.
        /// </summary>
        private static void InWriter(Action<IndoorOptionWritingView, IndoorOptionWritingController> job)
        {
            bool started = false;
            ExceptionDispatchInfo failure = null;
            App.WhileShown<IndoorOptionWritingView>(view =>
            {
                // The started flag runs the job on the first shown window only; later calls return
                // false.
                if (started) return false;
                started = true;
                try
                {
                    job(view, (IndoorOptionWritingController)((Delegate)App.Field(view, "OptionCodeWriting")).Target);
                }
                catch (Exception e)
                {
                    // The failure is captured instead of thrown, so the window still closes. Throw
                    // afterwards keeps the original stack trace.
                    failure = ExceptionDispatchInfo.Capture(e);
                }
                view.Close();
                return true;
            }, ClickWriter);
            Assert.True(started);
            if (failure != null) failure.Throw();
            // Checked only when the job succeeded, since a captured failure is rethrown first;
            // closing must leave no writer handler on the link.
            Assert.Equal(0, WritersOnTheLink());
        }

        /// <summary>
        /// Clicks the writer on the stand-in's port while not connected. A test that closed the link
        /// under the program may have left the ribbon showing it connected (StartTests' close does).
        /// </summary>
        private static void ClickWriter()
        {
            App.Start();
            if (ServiceManager.CommunicationService.Status == CommunicationStatus.Closed) App.Ribbon.SetMenuAppearanceByConnection(false);
            ServiceManager.ConfigService.SelectedPort = Units.Port;
            App.Click("IndoorOptionWriter");
        }

        private static int WritersOnTheLink()
        {
            Delegate handlers = (Delegate)App.Field(ServiceManager.CommunicationService, "EntityReceived");
            // The event's backing delegate is null when nothing is subscribed, which gives 0.
            // Otherwise only handlers whose target is a writer controller count.
            return handlers == null ? 0 : handlers.GetInvocationList().Count(handler => handler.Target is IndoorOptionWritingController);
        }

        private static string Cell(IndoorOptionWritingView view, string address, int column)
        {
            ListViewItem row = view._uiListView.Items[address];
            // The string indexer finds the row by its key and gives null when it is absent, so a
            // missing row reads as null here instead of throwing.
            return row == null ? null : row.SubItems[column].Text;
        }

        private static bool BothRead(IndoorOptionWritingView view)
        {
            return Cell(view, "01", 2) == ProductOf01 && Cell(view, "02", 2) == ProductOf02;
        }

        private static List<string> TypeProductCodeAndWrite(IndoorOptionWritingView view, string code)
        {
            MaskedTextBox[] segments = { view._maskedTextBox_Product0, view._maskedTextBox_Product1, view._maskedTextBox_Product2, view._maskedTextBox_Product3 };
            // The code is cut into four five-character pieces: "12345ABCDE0F1E23C4B5" gives
            // "12345", "ABCDE", "0F1E2" and "3C4B5". A code shorter than 20 characters makes
            // Substring throw.
            for (int i = 0; i < segments.Length; i++) segments[i].Text = code.Substring(5 * i, 5);
            return App.Answering(DialogResult.OK, () => ((Button)App.Field(view, "_writeButton")).PerformClick());
        }

        [Fact]
        public void TheUnitsAreListedWithTheirProductsAndCodesAndTheSilentOneAsNotSupported()
        {
            App.Start();
            ServiceManager.ConfigService.USER = UserInfo.Service; // as the About box's service unlock does
            try
            {
                using (new Units())
                {
                    InWriter((view, writer) =>
                    {
                        // The 15000 ms allow for reading three units. Unit 05's code cell must
                        // show the not-supported text.
                        Assert.True(TestData.WaitUntil(() => BothRead(view) && Cell(view, "05", 2) == LocalText.GetInstance().GetAppText("DlgIndoorOption_NotSupportMsg1"), 15000));
                        Assert.Equal("4-way cassette", Cell(view, "01", 1));
                        Assert.Equal("Slim duct", Cell(view, "02", 1));
                        Assert.Equal(InstallationOf01, Cell(view, "01", 3));
                        Assert.Equal("094051-162738-204152-363748", Cell(view, "01", 4));

                        ListViewItem silent = view._uiListView.Items["05"];
                        Assert.Equal("Wall mounted", silent.SubItems[1].Text);
                        // Checking the unsupported row is undone, so it cannot be chosen for a
                        // write.
                        silent.Checked = true;
                        Assert.False(silent.Checked);
                    });
                }
            }
            finally
            {
                // Restored in finally, so later tests run as Guest even when this one fails.
                ServiceManager.ConfigService.USER = UserInfo.Guest;
            }
        }

        [Fact]
        public void AWrongCodeIsRefusedAndAWrittenCodeComesBackOnTheReRead()
        {
            using (new Units())
            {
                InWriter((view, writer) =>
                {
                    Assert.True(TestData.WaitUntil(() => BothRead(view)));
                    // Unchecking 02 leaves unit 01 as the only target.
                    view._uiListView.Items["02"].Checked = false;

                    Assert.Equal(new[] { view.Text + ": " + LocalText.GetInstance().GetAppText("DlgIndoorOption_InvalidFormat") },
                                 TypeProductCodeAndWrite(view, "12345ABCDEGF1E23C4B5"));
                    Assert.False(((RequestQueue)App.Field(writer, "_queue")).HasWriteRequest);

                    Assert.Empty(TypeProductCodeAndWrite(view, "12345ABCDE0F1E23C4B5"));
                    // The re-read shows the four typed pieces, each after its index 0 to 3. The
                    // installation code of 01 and the product code of 02 stay as they were.
                    Assert.True(TestData.WaitUntil(() => Cell(view, "01", 2) == "012345-1ABCDE-20F1E2-33C4B5", 15000));
                    Assert.Equal(InstallationOf01, Cell(view, "01", 3));
                    Assert.Equal(ProductOf02, Cell(view, "02", 2));
                });
            }
        }

        [Fact]
        public void AWriteToAUnitListedAtAddressTwelveGoesToAddressTwelve()
        {
            using (new Units("--indoor 12"))
            {
                InWriter((view, writer) =>
                {
                    // Waits for the two standard units and for a dashed code in row "12"; the ??
                    // keeps Contains from throwing while that row is missing.
                    Assert.True(TestData.WaitUntil(() => BothRead(view) && (Cell(view, "12", 3) ?? "").Contains("-"), 15000));
                    view._uiListView.Items["01"].Checked = false;
                    view._uiListView.Items["02"].Checked = false;
                    List<byte> sentTo = new List<byte>();
                    // Byte 2 of each queued packet is taken as its destination address.
                    writer.SendQueuePushed += (s, e) => sentTo.Add(e.Packet[2]);

                    Assert.Empty(TypeProductCodeAndWrite(view, "12345ABCDE0F1E23C4B5"));
                    Assert.True(TestData.WaitUntil(() => Cell(view, "12", 2) == "012345-1ABCDE-20F1E2-33C4B5", 15000));
                    Assert.Contains((byte)12, sentTo);
                    // The listed text "12" must go out as the number 12, not as 0x12, which is 18.
                    Assert.DoesNotContain((byte)0x12, sentTo);
                });
            }
        }

        [Fact]
        public void AWriteToAUnitThatDoesNotAnswerFailsAfterThreeSends()
        {
            using (Units units = new Units())
            {
                InWriter((view, writer) =>
                {
                    Assert.True(TestData.WaitUntil(() => BothRead(view)));
                    view._uiListView.Items["02"].Checked = false;
                    int sends = 0;
                    // Only packets to address 1 are counted, and Interlocked keeps the increment
                    // atomic if the event is raised on another thread.
                    writer.SendQueuePushed += (s, e) => { if (e.Packet[2] == 0x01) Interlocked.Increment(ref sends); };

                    // After STOP, unit 01 no longer answers, so the write can only fail. CONT in
                    // finally makes it answer again for the tests that follow.
                    units.Signal("STOP");
                    try
                    {
                        TypeProductCodeAndWrite(view, "12345ABCDE0F1E23C4B5");
                        Assert.True(TestData.WaitUntil(() => Cell(view, "01", 2) == LocalText.GetInstance().GetAppText("DlgIndoorOption_WriteFailed"), 15000));
                    }
                    finally
                    {
                        units.Signal("CONT");
                    }
                    // Exactly three sends, the first and two repeats, go out before the failed
                    // text shows.
                    Assert.Equal(3, sends);
                });
            }
        }

        [Fact]
        public void AWriterWhosePortWillNotOpenWarnsAndLeavesTheLink()
        {
            LocalText text = LocalText.GetInstance();

            // With no Units fixture running here, the writer warns with a single dialog titled by
            // its menu text and asking to check the settings.
            Assert.Equal(new[] { text.GetAppText("MenuAddOn_Tools_IndoorOptionWriter") + ": " + text.GetAppText("DlgIndoorOption_CheckCommSetting") },
                         App.Answering(DialogResult.OK, ClickWriter));
            Assert.Equal(0, WritersOnTheLink());
        }
    }
}
