/*
 * Holds one meter's display preferences (address, tag text, units, colours and relay on/off
 * labels) as a data-contract type with defaults set in its constructor. Most values are text,
 * including flags such as ShowTag and ShowAlerts, which hold "True" or "False"; Enabled alone is a
 * real bool.
 */
using StringExtensions;
using System.Runtime.Serialization;

namespace MeterView
{
    [DataContract]
    public class Settings
    {
        [DataMember]
        public string DisplayUnits { get; set; }
        [DataMember]
        public bool Enabled { get; set; }
        [DataMember]
        public string ForeColor { get; set; }
        [DataMember]
        public string MeterAddress { get; set; }
        [DataMember]
        public string RelayMode { get; set; }
        [DataMember]
        public string Relay1OffColor { get; set; }
        [DataMember]
        public string Relay1OffTag { get; set; }
        [DataMember]
        public string Relay1OnColor { get; set; }
        [DataMember]
        public string Relay1OnTag { get; set; }
        [DataMember]
        public string Relay2OffColor { get; set; }
        [DataMember]
        public string Relay2OffTag { get; set; }
        [DataMember]
        public string Relay2OnColor { get; set; }
        [DataMember]
        public string Relay2OnTag { get; set; }
        [DataMember]
        public string ShowAlerts { get; set; }
        [DataMember]
        public string ShowDisplayUnits { get; set; }
        [DataMember]
        public string ShowTag { get; set; }
        [DataMember]
        public string Tag { get; set; }

        /// <summary>
        /// By default the meter is disabled, its address is "00", and its tag is "Meter #00". Each
        /// relay shows "On" in Red and "Off" in Lime, with the colours held as colour names in
        /// text. A serializer that skips constructors would leave absent members null, not these
        /// values.
        /// </summary>
        public Settings()
        {
            DisplayUnits = "°F";
            Enabled = false;
            ForeColor = "Red";
            RelayMode = "True";
            Relay1OffColor = "Lime";
            Relay1OffTag = "Off";
            Relay1OnColor = "Red";
            Relay1OnTag = "On";
            Relay2OffColor = "Lime";
            Relay2OffTag = "Off";
            Relay2OnColor = "Red";
            Relay2OnTag = "On";
            ShowDisplayUnits = "False";
            ShowTag = "True";
            Tag = "Meter #00";
            ShowAlerts = "True";
            MeterAddress = "00";
        }
    }
}
