namespace MeterView
{
    /// <summary>
    /// The last known state of one meter slot of the main window.
    /// </summary>
    public class TelnodorMeter
    {
        private frmSingle parentMeter;

        public string CurrentValue { get; set; }
        public bool IsAlive { get; set; }
        public bool Relay1Ack { get; set; }
        public bool Relay2Ack { get; set; }
        public string Relay1Status { get; set; }
        public string Relay2Status { get; set; }

        public TelnodorMeter(frmSingle parentMeter)
        {
            this.parentMeter = parentMeter;
        }
    }
}
