using System;

namespace MeterView
{
    /// <summary>
    /// A reply from the meter, as hex text, with the address of the meter it came from.
    /// </summary>
    public class TelnodorRxPacket
    {
        private string dataReceived = string.Empty;

        public string address = string.Empty;

        /// <summary>
        /// Raised whenever DataReceived is set; this completes a query.
        /// </summary>
        public event Func<string> PacketReceived;

        public string DataReceived
        {
            get { return dataReceived; }
            set
            {
                dataReceived = value;
                PacketReceived?.Invoke();
            }
        }

        /// <summary>
        /// Empties the packet without raising PacketReceived.
        /// </summary>
        public void Clear()
        {
            dataReceived = string.Empty;
            address = string.Empty;
        }
    }
}
