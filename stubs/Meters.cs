// Stand-in for the panel meters on the serial line: a device stand-in, compiled only by the stub
// build (dotnet build src/MeterView.csproj -c Stub). A meter present at the requested address
// answers each request (framed as in shared/protocol.md) from its own state; an absent address
// answers nothing. Settings, read from the environment when the line is first used:
//   METERVIEW_STUB_PORTS      port names that exist, comma list (default "COM1"); all share the meters
//   METERVIEW_STUB_ADDRESSES  addresses of the meters present, comma list (default "00"; empty = none)
//   METERVIEW_STUB_FIRMWARE   firmware version F1 answers, e.g. "1.50", "2.30", "2.70" (default "3.10");
//                             a comma list gives the n-th meter the n-th version (the last one for the rest)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MeterView.Stubs
{
    /// <summary>
    /// The line: the ports that exist and the meters on it, one static place shared by every port.
    /// </summary>
    internal static class Line
    {
        private static readonly object sync = new object();
        private static string[] ports;
        private static Dictionary<string, Meter> meters;

        public static string[] Ports
        {
            get { Init(); return ports; }
        }

        private static void Init()
        {
            lock (sync)
            {
                if (meters != null)
                    return;
                ports = List("METERVIEW_STUB_PORTS", "COM1");
                string[] firmware = List("METERVIEW_STUB_FIRMWARE", "3.10");
                meters = new Dictionary<string, Meter>();
                foreach (string address in List("METERVIEW_STUB_ADDRESSES", "00"))
                    meters[address] = new Meter(firmware[Math.Min(meters.Count, firmware.Length - 1)], meters.Count * 10.0);
            }
        }

        private static string[] List(string name, string byDefault)
        {
            var items = new List<string>();
            foreach (string item in (Environment.GetEnvironmentVariable(name) ?? byDefault).Split(','))
            {
                if (item.Trim().Length > 0)
                    items.Add(item.Trim());
            }
            return items.ToArray();
        }

        /// <summary>
        /// Takes the bytes of one request, SOH addr fn data CK ETX, and returns the reply, STX D ETX,
        /// or null when no meter answers (absent address, bad frame or bad checksum).
        /// </summary>
        public static byte[] Answer(byte[] request)
        {
            Init();
            var text = new StringBuilder();
            foreach (byte b in request)
                text.Append((char)b);
            string s = text.ToString();
            int soh = s.IndexOf('\x01');
            int etx = soh < 0 ? -1 : s.IndexOf('\x03', soh);
            if (etx - soh - 1 < 6)
                return null;
            string body = s.Substring(soh + 1, etx - soh - 1);
            string address = body.Substring(0, 2);
            string fn = body.Substring(2, 2);
            string data = body.Substring(4, body.Length - 6);
            int check;
            if (!int.TryParse(body.Substring(body.Length - 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out check))
                return null;
            foreach (char c in fn + data)
                check += c;
            if ((check & 255) != 0)
                return null;

            string reply;
            lock (sync)
            {
                Meter meter;
                if (!meters.TryGetValue(address, out meter))
                    return null;
                reply = meter.Answer(fn, data);
            }
            var bytes = new byte[reply.Length + 2];
            bytes[0] = 0x02;
            for (int i = 0; i < reply.Length; i++)
                bytes[i + 1] = (byte)reply[i];
            bytes[bytes.Length - 1] = 0x03;
            return bytes;
        }
    }

    /// <summary>
    /// One meter: its configuration as the reads return it and the writes change it, firmware,
    /// product id, and a reading that moves with time driving two relays.
    /// </summary>
    internal class Meter
    {
        private static readonly DateTime start = DateTime.UtcNow;
        private readonly string firmware;
        private readonly double phase;

        // 20: input word, 16 bits as Hex2Bin reads them: 00010001 (4 to 20 mA), 0 (deg C), 010 (2 decimals), 0000.
        private int word = 0x1120;
        // 37: decimals of the current and voltage scaling, taken from the 20 writes of those input types.
        private int currentDp = 2, voltageDp = 2;
        private string password = "0000";
        // 22 filter, 23 bypass, 24 adjust, 29 transmit delay, kept as written ("+000ddd").
        private readonly Dictionary<string, string> plain = new Dictionary<string, string>
        {
            { "22", "+000010" }, { "23", "+000002" }, { "24", "+000000" }, { "29", "+000010" }
        };
        // 27: fail-safe digit and mode digit per relay.
        private readonly string[] relayModes = { "00", "00" };
        // 26: set and reset points per relay; the reading runs from -2 to 10 and crosses them.
        private readonly double[] setPoints = { 7, 9 };
        private readonly double[] resetPoints = { 5, 3 };
        private readonly bool[] relayOn = new bool[2];
        // 28: "1r" on delay and "0r" off delay of relay r.
        private readonly Dictionary<string, int> delays = new Dictionary<string, int>();
        private double cutoff;
        private char curve = 'L';
        private char dimming = '8';
        // 44: display 1, display 2, output 1, output 2; 43: sensor break; 2A: current 1, 2, voltage 1, 2.
        private readonly double[] analog = { 0, 99.99, 4, 20 };
        private double sensorBreak = 3;
        private readonly double[] scaling = { 0, 100, 0, 100 };
        // 35: float table, 8 hex digits per sub-address; 45: two floats.
        private readonly Dictionary<string, string> table = new Dictionary<string, string>();
        private readonly string[] outputFloats = { Hex(4), Hex(20) };

        public Meter(string firmware, double phase)
        {
            this.firmware = firmware;
            this.phase = phase;
            for (int i = 0; i <= 0x18; i++)
                table[i.ToString("X2")] = Hex(i == 19 || i == 20 ? 1 : 0);
            table["19"] = Hex(400);
            table["1A"] = Hex(2000);
            table["1B"] = Hex(0);
            table["1C"] = Hex(1000);
        }

        /// <summary>The payload D of the reply to function fn with data.</summary>
        public string Answer(string fn, string data)
        {
            UpdateRelays();
            double value;
            switch (fn)
            {
                case "10":
                    int relays = (relayOn[0] ? 0 : 1) + (relayOn[1] ? 0 : 2);
                    return "10" + relays.ToString("X") + Format(Reading(), Decimals(), 8) + "00";
                case "F0":
                    return "F0\"SFT031\"";
                case "F1":
                    return "F1\"" + firmware.PadRight(6).Substring(0, 6) + "\"";
                case "20":
                    int w;
                    if (data.Length == 0)
                        return "20" + word.ToString("X4");
                    if (int.TryParse(data, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out w))
                    {
                        word = w & 0xFFFF;
                        if (word >> 8 == 0x11)
                            currentDp = Decimals();
                        else if (word >> 8 == 0x00)
                            voltageDp = Decimals();
                    }
                    break;
                case "37":
                    return "37" + currentDp + voltageDp + "0";
                case "21":
                    password = (data + "0000").Substring(0, 4);
                    break;
                case "EF":
                    if (data == "02")
                        return "EF" + password.Substring(2, 2) + password.Substring(0, 2) + "000000";
                    break;
                case "22":
                case "23":
                case "24":
                case "29":
                    if (data.Length == 0)
                        return fn + plain[fn];
                    plain[fn] = data;
                    break;
                case "27":
                    int relay = data.StartsWith("1") ? 1 : 0;
                    if (data.Length == 1)
                        return "27" + relayModes[relay] + "000";
                    if (data.Length >= 3)
                        relayModes[relay] = data.Substring(1, 2);
                    break;
                case "26":
                    double[] points = data.StartsWith("R") ? resetPoints : setPoints;
                    relay = data.Length > 1 && data[1] == '1' ? 1 : 0;
                    if (data.Length == 2)
                        return "26" + data[1] + Format(points[relay], Decimals(), 7);
                    if (Parse(data.Substring(2), Decimals(), out value))
                        points[relay] = value;
                    break;
                case "28":
                    int delay;
                    string key = data.Length >= 2 ? data.Substring(0, 2) : data;
                    if (data.Length <= 2)
                        return "28+00" + (delays.TryGetValue(key, out delay) ? delay : 0).ToString("0000");
                    if (int.TryParse(data.Substring(2), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out delay))
                        delays[key] = delay;
                    break;
                case "47":
                    if (data.Length == 0)
                        return "470" + Format(cutoff, Decimals(), 7);
                    if (Parse(data, Decimals(), out value))
                        cutoff = value;
                    break;
                case "48":
                    if (data.Length == 0)
                        return "48" + curve + "00";
                    curve = data[0];
                    break;
                case "41":
                    return "41800";
                case "19":
                    if (data.Length == 0)
                        return "19" + dimming + "00";
                    if (data[0] >= '1' && data[0] <= '8')
                        dimming = data[0];
                    break;
                case "43":
                    if (data.Length == 1)
                        return "43" + data + Format(sensorBreak, 2, 7);
                    if (Parse(data.Substring(1), 2, out value))
                        sensorBreak = value;
                    break;
                case "44":
                case "2A":
                    int index = data.Length > 0 ? "0123".IndexOf(data[0]) : -1;
                    if (index < 0)
                        break;
                    // 44: displays in the input's decimals, outputs (mA) in two; 2A: the 37 decimals.
                    int dp = fn == "2A" ? (index < 2 ? currentDp : voltageDp) : (index < 2 ? Decimals() : 2);
                    double[] values = fn == "2A" ? scaling : analog;
                    if (data.Length == 1)
                    {
                        // 2A current is read as 8 chars from D[2]; the others as 7 chars from D[3].
                        if (fn == "2A" && index < 2)
                            return "2A" + Format(values[index], dp, 8);
                        return fn + data + Format(values[index], dp, 7);
                    }
                    if (Parse(data.Substring(1), dp, out value))
                        values[index] = value;
                    break;
                case "35":
                    if (data.Length == 2)
                    {
                        string hex;
                        return "35" + (table.TryGetValue(data, out hex) ? hex : Hex(0));
                    }
                    if (data.Length >= 10)
                        table[data.Substring(0, 2)] = data.Substring(2, 8);
                    break;
                case "45":
                    if (data == "0" || data == "1")
                        return "45" + outputFloats[data[0] - '0'];
                    break;
                case "39":
                    // Acknowledge: "0" relay 1, "1" relay 2, "L" both; a latched relay drops until
                    // the reading passes its set point again.
                    if (data != "1")
                        relayOn[0] = false;
                    if (data != "0")
                        relayOn[1] = false;
                    break;
            }
            // Writes and commands (32, 33, EF sub-addresses, 39 ...) get their function and data back.
            return (fn + data).PadRight(5, '0');
        }

        /// <summary>The reading: a slow sine from -2 to 10 with a 40 s period.</summary>
        private double Reading()
        {
            double t = (DateTime.UtcNow - start).TotalSeconds + phase;
            return 4 + 6 * Math.Sin(2 * Math.PI * t / 40);
        }

        /// <summary>
        /// A relay turns on when the reading reaches its set point and off when it returns to its
        /// reset point (the other way round if the set point is below the reset point). Latched
        /// modes 2 and 3 stay on until acknowledged; mode 7 is off.
        /// </summary>
        private void UpdateRelays()
        {
            double reading = Reading();
            for (int r = 0; r < 2; r++)
            {
                char mode = relayModes[r][1];
                bool rising = setPoints[r] >= resetPoints[r];
                if (mode == '7')
                    relayOn[r] = false;
                else if (rising ? reading >= setPoints[r] : reading <= setPoints[r])
                    relayOn[r] = true;
                else if ((rising ? reading <= resetPoints[r] : reading >= resetPoints[r]) && mode != '2' && mode != '3')
                    relayOn[r] = false;
            }
        }

        /// <summary>Decimals of the input word: bits 110 none, 001, 010, 011 one to three.</summary>
        private int Decimals()
        {
            int dp = (word >> 4) & 7;
            return dp <= 3 ? dp : 0;
        }

        /// <summary>Sign and zero-padded digits with the decimal point put in: (7, 2, 7) gives "+007.00".</summary>
        private static string Format(double value, int decimals, int width)
        {
            string digits = Math.Abs(value).ToString("F" + decimals, CultureInfo.InvariantCulture);
            return (value < 0 ? "-" : "+") + digits.PadLeft(width - 1, '0');
        }

        /// <summary>
        /// Reads a written "±00dddd" (the program strips the decimal point) back into a value with
        /// the given decimals: ("+000700", 2) gives 7.
        /// </summary>
        private static bool Parse(string text, int decimals, out double value)
        {
            long digits;
            value = 0;
            if (text.Length < 2 || !long.TryParse(text.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out digits))
                return false;
            value = (text[0] == '-' ? -digits : digits) / Math.Pow(10, decimals);
            return true;
        }

        /// <summary>A float as 8 hex digits, most significant byte first (the program's FloatToHex).</summary>
        private static string Hex(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
