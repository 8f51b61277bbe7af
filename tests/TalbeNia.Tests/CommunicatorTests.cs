using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalbeNia.Communicator;
using TalbeNia.Shared;
using Xunit;

namespace TalbeNia.Tests
{
    public class CommunicatorTests
    {
        private static List<DataEntity> Replay(string path, List<DateTime> timeStamps = null)
        {
            App.Start();
            List<DataEntity> entities = new List<DataEntity>();
            bool finished = false;
            FileCommunicator communicator = new FileCommunicator(path, 16, UserInfo.Guest);
            communicator.Initialize(TestData.ProtocolPath);
            communicator.EntityReceived += (s, e) => { lock (entities) entities.Add(e.DataEntity); };
            communicator.RecordTimeStampReceived += (s, e) => { if (timeStamps != null) lock (timeStamps) timeStamps.Add(e.DateTime); };
            communicator.ReplayFinished += (s, e) => finished = true;
            Assert.True(communicator.Open());
            Assert.True(TestData.WaitUntil(() => finished));
            TestData.WaitUntil(() => false, 300);
            return entities;
        }

        private static object ValueOf(List<DataEntity> entities, string id)
        {
            return entities.Last(e => e.ID == id).Data;
        }

        [Fact]
        public void FrameDecodesIntoNumericListAndMaskEntitiesAtTheirTimes()
        {
            DateTime start = new DateTime(2026, 3, 2, 10, 0, 0);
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
            Assert.Equal(2.8, (double)ValueOf(entities, "OHP"), 6);
            Assert.Equal(200, entities.Last(e => e.ID == "OHP").SenderAddress);
            Assert.Equal(new[] { start, start.AddSeconds(0.5) }, timeStamps);
        }

        [Fact]
        public void FrameWithBadChecksumGivesNoEntity()
        {
            byte[] broken = TestData.IndoorFrame(0x07);
            broken[12] ^= 0xFF;
            string path = TestData.WritePlainRecording(TestData.NewFolder(), "VRF_S", DateTime.Today.AddHours(9), new[]
            {
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.Zero, broken),
                new KeyValuePair<TimeSpan, byte[]>(TimeSpan.FromSeconds(0.1), TestData.IndoorFrame(0x05)),
            });

            List<DataEntity> entities = Replay(path);

            Assert.DoesNotContain(entities, e => e.SenderAddress == 0x07);
            Assert.Contains(entities, e => e.SenderAddress == 0x05 && e.ID == "CK0003");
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
            SaveRawData recorder = new SaveRawData(info);
            recorder.Initialize();
            DateTime sent = DateTime.Now;
            recorder.SavePacket("RCV/", new BytesReceiveEventArgs(TestData.IndoorFrame(), sent));
            recorder.Dispose();

            string path = Directory.GetFiles(folder, "*.dvr", SearchOption.AllDirectories).Single();
            string line = File.ReadAllLines(path).Single(l => l.StartsWith("RCV/"));
            Assert.DoesNotContain("32\t05", line);
            Assert.True(FileControl.ValidDVRFile(path));

            byte[] replayed = null;
            FileAdapter adapter = new FileAdapter(path, 1);
            adapter.DataReceived += (s, e) => replayed = e.Data;
            Assert.True(adapter.Open());
            adapter.RunState = true;
            Assert.True(TestData.WaitUntil(() => replayed != null));
            Assert.Equal(TestData.IndoorFrame(), replayed);
            Assert.Equal(sent.ToString("HH:mm:ss.ff"), adapter.StartTime.ToString("HH:mm:ss.ff"));
        }
    }
}
