/*
 * Reads from and writes to a serial port, turning received bytes into the base adapter's
 * DataReceived events. Open opens the port and starts the background worker. Its loop blocks in
 * Read and passes each chunk to ReportProgress, and the progress handler raises the event. Close
 * and Dispose cancel the worker and close the port.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;

using TalbeNia.Shared;

namespace TalbeNia.Communicator
{
    public class SerialAdapter : Adapter
    {
        private SerialPort _serialDevice;
        private byte[] _receiveBuffer;

        public SerialAdapter(int baudRate, int port)
        {
            _serialDevice = new SerialPort();
            // Each Read takes up to 12800 bytes; the port name is COM plus the number (port 3
            // gives COM3), with 8 data bits and even parity.
            _receiveBuffer = new byte[12800];

            _serialDevice.BaudRate = baudRate;
            _serialDevice.DataBits = 8;
            _serialDevice.Parity = Parity.Even;
            _serialDevice.PortName = "COM" + port;
        }

        public override bool Open()
        {
            try
            {
                _serialDevice.Open();
            }
            catch (Exception)
            {
                return false;
            }

            // The worker starts only after the port has opened, so a failed Open leaves nothing
            // running.
            _backgroundWorker.RunWorkerAsync();

            return true;
        }

        public override void Close()
        {
            // 交給Dispose處理
            Dispose();
        }

        public override void Dispose(bool manage)
        {
            // The flag makes a second Close or Dispose return at once.
            if (_disPosed) return;

            _disPosed = true;

            // Dispose manage resources
            if (manage)
            {
                // CancelAsync only sets CancellationPending, which the loop tests between reads;
                // closing the port also ends the loop, whose condition checks IsOpen.
                _backgroundWorker.CancelAsync();
                _serialDevice.Close();
            }
        }

        public bool SendPacket(byte[] data, int length)
        {
            try
            {
                _serialDevice.Write(data, 0, length);

                System.Diagnostics.Debug.WriteLine("SND: " + ByteUtility.ToString(data, length, " "));
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        protected override void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs through the worker's progress reporting rather than on the reading loop, and
            // the time stamp is taken when this handler runs.
            byte[] buffer = (byte[])e.UserState;
            OnDataReceived(new BytesReceiveEventArgs(buffer, DateTime.Now));
        }

        protected override void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!_backgroundWorker.CancellationPending && _serialDevice.IsOpen)
            {
                try
                {
                    long read_start_time = DateTime.Now.Ticks;
                    int bytesToRead = _serialDevice.Read(_receiveBuffer, 0, _receiveBuffer.Length);
                    // A read that returns nothing comes from a device that is gone, as an error does.
                    if (bytesToRead == 0) break;
                    read_start_time = DateTime.Now.Ticks - read_start_time;
                    _backgroundWorker.ReportProgress(1, ByteUtility.SubBytes(_receiveBuffer, bytesToRead));
                }
                catch (Exception)
                {
                    // A read error while the port still reports open (a device unplugged) ends
                    // reception instead of failing again at once for ever.
                    break;
                }
            }
        }
    }
}
