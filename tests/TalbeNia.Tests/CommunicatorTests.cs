/*
 * Drives the link layer with recordings written by TestData and checks what comes out. Replay puts
 * a FileCommunicator over a recording, gathers the entities, record times and address conflicts
 * that its events raise, and returns once ReplayFinished has come and a short pause has passed.
 * The other tests work on FileAdapter, PacketTokenizer, DataBuffer, SerialAdapter and SaveRawData
 * directly. Most tests call App.Start first, so the main window and its synchronization context
 * exist before any link object is made. The tests share static services and folders, which is why
 * the assembly runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TalbeNia.Communicator;
using TalbeNia.Shared;
using Xunit;

namespace TalbeNia.Tests
{
    public class CommunicatorTests
    {
        /// <summary>
        /// Replays the recording at path and gives every entity raised, in arrival order.
        /// timeStamps and conflicts are filled only when the caller passes them, and protocolPath
        /// replaces TestData's protocol file. The test fails if Open returns false or
        /// ReplayFinished does not come within WaitUntil's default wait.
        /// </summary>
        private static List<DataEntity> Replay(string path, List<DateTime> timeStamps = null, string protocolPath = null, List<byte[]> conflicts = null)
        {
            App.Start();
            List<DataEntity> entities = new List<DataEntity>();
            bool finished = false;
            FileCommunicator communicator = new FileCommunicator(path, 16, UserInfo.Guest);
            communicator.Initialize(protocolPath ?? TestData.ProtocolPath);
            // Entities and timestamps are added under a lock on their list, which keeps the list
            // whole if the events come from more than one thread.
            communicator.EntityReceived += (s, e) => { lock (entities) entities.Add(e.DataEntity); };
            communicator.DuplicateAddrPacketReceived += (s, e) => { if (conflicts != null) conflicts.Add(e.Packet); };
            communicator.RecordTimeStampReceived += (s, e) => { if (timeStamps != null) lock (timeStamps) timeStamps.Add(e.DateTime); };
            communicator.ReplayFinished += (s, e) => finished = true;
            Assert.True(communicator.Open());
            Assert.True(TestData.WaitUntil(() => finished));
            // The condition never holds, so this just waits 300 ms, letting entities raised after
            // ReplayFinished still land in the list before it is returned.
            TestData.WaitUntil(() => false, 300);
            return entities;
        }

        private static object ValueOf(List<DataEntity> entities, string id)
        {
            // Takes the last entity with that ID, so when several frames set it the latest value
            // wins; Last throws when no entity has the ID, which fails the test.
            return entities.Last(e => e.ID == id).Data;
        }

        [Fact]
        public void FrameDecodesIntoNumericListAndMaskEntitiesAtTheirTimes()
        {
            DateTime start = new DateTime(2026, 3, 2, 10, 0, 0);
            // Two frames half a second apart. The second frame's first argument is 0xC8, which is
            // the 200 that OHP's SenderAddress is checked against below.
            string path = TestData.WritePlainRecording(TestData.NewFolder(), "VRF_S", start, new[]
            {
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(0), TestData.IndoorFrame()),
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(0.5), TestData.Frame(0xC8, 0xF1, 0x20, 0x01, 28, 9, 80, 65, 58, 12, 0x05)),
            });
            List<DateTime> timeStamps = new List<DateTime>();

            List<DataEntity> entities = Replay(path, timeStamps);

            Assert.Equal("On", ValueOf(entities, "CK0001"));
            Assert.Equal("Cool", ValueOf(entities, "CK0002"));
            Assert.Equal("Middle", ValueOf(entities, "CK0004"));
            Assert.Equal(24.0, ValueOf(entities, "CK0003"));
            Assert.Equal(24.5, ValueOf(entities, "IT01"));
            Assert.Equal(15.0, ValueOf(entities, "IT03"));
            Assert.Equal(500.0, ValueOf(entities, "IEEV"));
            Assert.Equal("Error/Thermo on/", ValueOf(entities, "ISTAT"));
            Assert.Equal((short)1, ValueOf(entities, "ITHERMO"));
            Assert.Equal((short)0, ValueOf(entities, "IDEFROST"));
            Assert.Equal("IndoorUnit", entities.First(e => e.ID == "CK0001").DeviceType);
            // Compared to six decimal places, since the decoded double need not be exactly 2.8.
            Assert.Equal(2.8, (double)ValueOf(entities, "OHP"), 6);
            Assert.Equal(200, entities.Last(e => e.ID == "OHP").SenderAddress);
            // One record time per frame, each the recording start plus that frame's offset: start,
            // then start + 0.5 s.
            Assert.Equal(new[] { start, start.AddSeconds(0.5) }, timeStamps);
        }

        [Fact]
        public void FrameWithBadChecksumGivesNoEntityAndAnAddressConflictFirstOnTheBusIsReported()
        {
            byte[] broken = TestData.IndoorFrame(0x07);
            // Flipping every bit of byte 12 leaves this frame's checksum wrong, so nothing from
            // address 0x07 may come out.
            broken[12] ^= 0xFF;
            // 32 SA DA D0 D1 CS 34, CS = XOR of SA..D1.
            byte[] conflict = { 0x32, 0x05, 0xC8, 0x20, 0x01, 0x05 ^ 0xC8 ^ 0x20 ^ 0x01, 0x34 };
            string path = TestData.WritePlainRecording(TestData.NewFolder(), "VRF_S", DateTime.Today.AddHours(9), new[]
            {
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.Zero, conflict),
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(0.05), broken),
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(0.1), TestData.IndoorFrame(0x05)),
            });
            List<byte[]> conflicts = new List<byte[]>();

            List<DataEntity> entities = Replay(path, conflicts: conflicts);

            Assert.DoesNotContain(entities, e => e.SenderAddress == 0x07);
            // The good frame from 0x05 right after the bad one must still decode, so a bad frame
            // does not derail the packets behind it.
            Assert.Contains(entities, e => e.SenderAddress == 0x05 && e.ID == "CK0003");
            // Exactly one conflict is reported, the packet at time zero, compared byte by byte.
            Assert.Equal(new[] { conflict }, conflicts);
        }

        [Fact]
        public void FractionalCalibrationReadsTheSameUnderACultureWithADecimalComma()
        {
            string protocol = Path.Combine(TestData.NewFolder(), "VRF.ptc");
            // DIV 2 is swapped for MUL 0.5, which gives the same 24.5 for IT01 only if 0.5 is read
            // with a decimal point.
            File.WriteAllText(protocol, File.ReadAllText(TestData.ProtocolPath)
                .Replace("<Calibrate Operation=\"DIV\">2</Calibrate>", "<Calibrate Operation=\"MUL\">0.5</Calibrate>"));
            string path = TestData.WritePlainRecording(TestData.NewFolder(), "VRF_S", DateTime.Today.AddHours(9), new[]
            {
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.Zero, TestData.IndoorFrame()),
            });
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, so reading "0.5" by the current culture would
            // not give one half.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(24.5, ValueOf(Replay(path, protocolPath: protocol), "IT01"));
            }
            finally
            {
                // Restored in finally, so a failed assert does not leave the German culture on the
                // thread for the tests after it.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BufferReadsAtAnOffsetOnlyWhatIsStored()
        {
            DataBuffer buffer = new DataBuffer(16);
            // Ten bytes are written and then cleared; only the 7 and the 8 written after Clear
            // count as stored.
            for (int i = 1; i <= 10; i++) buffer.Write((byte)i);
            buffer.Clear();
            buffer.Write(7);
            buffer.Write(8);

            // Offset 1 of the two stored bytes is 8. Three bytes from offset 1 go past what is
            // stored and must throw ApplicationException rather than return anything from before
            // Clear.
            Assert.Equal(new byte[] { 8 }, buffer.Read(1, 1));
            Assert.Throws<ApplicationException>(() => buffer.Read(1, 3));
        }

        [Fact]
        public void TokenizerInitializedAgainForgetsTheEarlierAdapterAndItsTimeout()
        {
            App.Start();
            string path = TestData.WritePlainRecording(TestData.NewFolder(), "VRF_S", DateTime.Today.AddHours(9), new[]
            {
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.Zero, TestData.IndoorFrame()),
            });
            FileAdapter earlier = new FileAdapter(path, 16);
            bool finished = false, received = false, timedOut = false;
            earlier.ReplayFinished += (s, e) => finished = true;
            PacketTokenizer tokenizer = new PacketTokenizer(70);
            tokenizer.PacketReceived += (s, e) => received = true;
            tokenizer.ErrorHistoryBackupRun += (s, e) => timedOut = true;
            tokenizer.Initialize(earlier);
            // The timer started here belongs to the first initialization; the test treats
            // ErrorHistoryBackupRun as that timer firing.
            tokenizer.CreateTimer(0, 0, 1);

            // The second Initialize hands the tokenizer a new adapter that is never opened, so
            // only the earlier adapter runs below.
            tokenizer.Initialize(new FileAdapter(path, 16));
            Assert.True(earlier.Open());
            earlier.RunState = true;
            Assert.True(TestData.WaitUntil(() => finished));
            // A 1.5 s pause gives any packet from the earlier adapter, and the timer made before
            // the second Initialize, time to reach the tokenizer's events.
            TestData.WaitUntil(() => false, 1500);

            // Both stay false only if the second Initialize detached the tokenizer from the
            // earlier adapter and dropped the timer made for it.
            Assert.False(received);
            Assert.False(timedOut);
        }

        [Fact]
        public void SerialAdapterStopsReadingWhenTheLinkFails()
        {
            App.Start();
            SerialAdapter adapter = new SerialAdapter(9600, Units.Port);
            // The adapter's private reader worker, taken by reflection so its state can be checked
            // after the link goes.
            BackgroundWorker reader = (BackgroundWorker)App.Field(adapter, "_backgroundWorker");
            bool received = false;
            adapter.DataReceived += (s, e) => received = true;
            try
            {
                // Data arrives only while this Units instance is alive. Leaving the using block
                // disposes it, which the test treats as the link failing.
                using (new Units())
                {
                    Assert.True(adapter.Open());
                    Assert.True(TestData.WaitUntil(() => received));
                }
                // The worker must stop on its own within 3 s of the link going away, before Close
                // is called.
                Assert.True(TestData.WaitUntil(() => !reader.IsBusy, 3000));
            }
            finally
            {
                // Close in finally frees the port for later tests even when an assertion above
                // fails.
                adapter.Close();
            }
        }

        [Fact]
        public void LineWrittenBySaveRawDataReplaysThroughFileAdapter()
        {
            string folder = TestData.NewFolder();
            BackupInfo info = new BackupInfo();
            info.BackupDirectory = folder;
            info.ModelName = "VRF Standard";
            info.ModelKey = "VRF_S";
            info.Version = "1.0.0";
            App.Start();
            // Initialize comes before SavePacket, and Dispose comes before the file is read, so
            // the recorder has finished with the file.
            SaveRawData recorder = new SaveRawData(info);
            recorder.Initialize();
            DateTime sent = DateTime.Now;
            recorder.SavePacket("RCV/", new BytesReceiveEventArgs(TestData.IndoorFrame(), sent));
            recorder.Dispose();

            // Single fails unless exactly one .dvr file was made anywhere under the folder,
            // whatever subfolder the recorder chose.
            string path = Directory.GetFiles(folder, "*.dvr", SearchOption.AllDirectories).Single();
            string line = File.ReadAllLines(path).Single(l => l.StartsWith("RCV/"));
            // The packet must not appear as tab-separated hex in the line, and
            // FileControl.ValidDVRFile must accept the file as written.
            Assert.DoesNotContain("32\t05", line);
            Assert.True(FileControl.ValidDVRFile(path));

            byte[] replayed = null;
            FileAdapter adapter = new FileAdapter(path, 1);
            adapter.DataReceived += (s, e) => replayed = e.Data;
            Assert.True(adapter.Open());
            adapter.RunState = true;
            Assert.True(TestData.WaitUntil(() => replayed != null));
            // Replayed, the same frame comes back byte for byte.
            Assert.Equal(TestData.IndoorFrame(), replayed);
            // The replay starts at the packet's receive time, not the time the line was written,
            // to the hundredth of a second that HH:mm:ss.ff shows.
            Assert.Equal(sent.ToString("HH:mm:ss.ff"), adapter.StartTime.ToString("HH:mm:ss.ff"));
        }

        [Fact]
        public void JumpIntoAGapBeforeTheFirstFrameOrPastTheLastResumesAtTheNearestFrame()
        {
            App.Start();
            DateTime start = DateTime.Today.AddHours(10);
            string folder = TestData.NewFolder();
            // Frames at 0, 1, 2, 10, 11 and 12 s leave a gap from 3 to 9 s.
            string path = TestData.WritePlainRecording(folder, "VRF_S", start, new[] { 0, 1, 2, 10, 11, 12 }
                .Select(s => new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(s), TestData.IndoorFrame())).ToList());
            // Opens a fresh adapter, moves to the given second before RunState is set, and gives
            // the second of every record time replayed from there.
            Func<int, List<int>> jump = seconds =>
            {
                List<int> times = new List<int>();
                bool finished = false;
                FileAdapter adapter = new FileAdapter(path, 16);
                adapter.RecordTimeStampReceived += (s, e) => times.Add((int)(e.DateTime - start).TotalSeconds);
                adapter.ReplayFinished += (s, e) => finished = true;
                Assert.True(adapter.Open());
                adapter.Move(start.AddSeconds(seconds), false);
                adapter.RunState = true;
                Assert.True(TestData.WaitUntil(() => finished));
                TestData.WaitUntil(() => false, 200);
                return times;
            };

            // 6 s falls in the gap, so replay resumes at 10; -5 s is before the first frame, so
            // all six replay; 60 s is past the last, so only the frame at 12 comes.
            Assert.Equal(new[] { 10, 11, 12 }, jump(6));
            Assert.Equal(new[] { 0, 1, 2, 10, 11, 12 }, jump(-5));
            Assert.Equal(new[] { 12 }, jump(60));
            // A log with no frame yet, as a backup stopped at once leaves it.
            new FileAdapter(TestData.WritePlainRecording(TestData.NewFolder(), "VRF_S", start, new KeyValuePair<TimeSpan, byte[]>[0]), 1);
        }

        [Fact]
        public void RecordingRollsOverWithoutLosingPacketsAndOutlastsAFolderThatIsGone()
        {
            App.Start();
            string folder = TestData.NewFolder();
            BackupInfo info = new BackupInfo();
            info.BackupDirectory = folder;
            info.ModelName = "VRF Standard";
            info.ModelKey = "VRF_S";
            SaveRawData recorder = new SaveRawData(info);
            recorder.Initialize();
            // The test relies on this timer's ticks to roll over to new files, and to open a file
            // again after the folder is gone.
            recorder.CreateTimer(0, 0, 1);
            Func<int, int> save = milliseconds =>
            {
                int count = 0;
                // Saves packets back to back until the time is up, and gives how many were saved.
                for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end; count++)
                {
                    recorder.SavePacket("RCV/", new BytesReceiveEventArgs(TestData.IndoorFrame(), DateTime.Now));
                }
                return count;
            };
            Func<string[]> files = () => Directory.GetFiles(folder, "*.dvr", SearchOption.AllDirectories);

            int sent = save(2500);
            // 2.5 s of saving must have spread over at least three files, and every packet sent
            // must be in one of them, so none is lost where one file ends and the next begins.
            Assert.True(files().Length >= 3);
            Assert.Equal(sent, files().Sum(f => File.ReadAllLines(f).Count(l => l.StartsWith("RCV/"))));

            // While no file can be opened the packets are dropped; the next tick opens one again.
            string recordFolder = Path.GetDirectoryName(files()[0]);
            // Removes the folder the recorder writes into, together with its file.
            Directory.Delete(recordFolder, true);
            save(1500);
            Directory.CreateDirectory(recordFolder);
            // Once the folder is back, a new file must appear by itself, before any packet is
            // saved.
            Assert.True(TestData.WaitUntil(() => files().Length == 1));
            save(10);
            recorder.Dispose();
            // The packets saved after the folder came back land in that file.
            Assert.Contains(File.ReadAllLines(files().Single()), l => l.StartsWith("RCV/"));
        }
    }
}
