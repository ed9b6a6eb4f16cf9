// Stand-in for System.IO.Ports.SerialPort, the serial line to the panel meters: a device stand-in,
// compiled only by the stub build (dotnet build src/MeterView.csproj -c Stub); the product
// build uses the framework's class. Only the members TelnodorComm uses. A request written to an
// open port is answered by the meters of Meters.cs: the reply is queued in one piece and
// DataReceived is raised once on a pool thread when ReceivedBytesThreshold bytes wait.
// Parity, StopBits and the event types stay the framework's (System.dll).
using System.Collections.Generic;
using System.Threading;
using MeterView.Stubs;

namespace System.IO.Ports
{
    public class SerialPort : IDisposable
    {
        private readonly object sync = new object();
        private readonly object eventSync = new object();
        private readonly Queue<byte> input = new Queue<byte>();
        private bool open;

        public string PortName { get; set; } = "COM1";
        public int BaudRate { get; set; } = 9600;
        public int DataBits { get; set; } = 8;
        public Parity Parity { get; set; } = Parity.None;
        public StopBits StopBits { get; set; } = StopBits.One;
        public bool RtsEnable { get; set; }
        public bool DtrEnable { get; set; }
        public int ReadTimeout { get; set; } = -1;
        public int WriteTimeout { get; set; } = -1;
        public int ReceivedBytesThreshold { get; set; } = 1;

        public event SerialDataReceivedEventHandler DataReceived;
#pragma warning disable 0067 // the line has no errors to report
        public event SerialErrorReceivedEventHandler ErrorReceived;
#pragma warning restore 0067

        public bool IsOpen
        {
            get { return open; }
        }

        /// <summary>The port names of METERVIEW_STUB_PORTS (default "COM1").</summary>
        public static string[] GetPortNames()
        {
            return (string[])Line.Ports.Clone();
        }

        /// <summary>Opens a listed port; an unlisted name throws as a missing port does.</summary>
        public void Open()
        {
            if (open)
                throw new InvalidOperationException("The port is already open.");
            if (Array.IndexOf(Line.Ports, PortName) < 0)
                throw new IOException("The port '" + PortName + "' does not exist.");
            open = true;
        }

        public void Close()
        {
            lock (sync)
            {
                open = false;
                input.Clear();
            }
        }

        public void Dispose()
        {
            Close();
        }

        public void Write(string text)
        {
            var bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
                bytes[i] = (byte)text[i];
            Write(bytes, 0, bytes.Length);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            CheckOpen();
            var request = new byte[count];
            Array.Copy(buffer, offset, request, 0, count);
            byte[] reply = Line.Answer(request);
            if (reply != null)
                ThreadPool.QueueUserWorkItem(state => Deliver(reply));
        }

        /// <summary>After the line time, queues the whole reply and raises DataReceived once.</summary>
        private void Deliver(byte[] reply)
        {
            Thread.Sleep(30);
            lock (eventSync)
            {
                lock (sync)
                {
                    if (!open)
                        return;
                    foreach (byte b in reply)
                        input.Enqueue(b);
                    if (input.Count < ReceivedBytesThreshold)
                        return;
                }
                SerialDataReceivedEventHandler handler = DataReceived;
                if (handler != null)
                    handler(this, null);
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            CheckOpen();
            lock (sync)
            {
                int n = Math.Min(count, input.Count);
                for (int i = 0; i < n; i++)
                    buffer[offset + i] = input.Dequeue();
                return n;
            }
        }

        public int BytesToRead
        {
            get
            {
                CheckOpen();
                lock (sync)
                    return input.Count;
            }
        }

        public void DiscardInBuffer()
        {
            CheckOpen();
            lock (sync)
                input.Clear();
        }

        public void DiscardOutBuffer()
        {
            CheckOpen();
        }

        private void CheckOpen()
        {
            if (!open)
                throw new InvalidOperationException("The port is closed.");
        }
    }
}
