/*
 * Static helpers for the program: XML and JSON serialization to strings, conversions between hex,
 * binary, decimal, text and 32-bit floats, a reversible XOR text encoding with a byte checksum,
 * decimal-point placement in digit strings, UI-thread marshalling for controls, reflection-based
 * event firing and click-handler removal, a file lock probe and event-log file creation. The class
 * holds no state, so any method can be called on its own. Some conversions are built from others,
 * such as Hex2Bin2 and Bin2Hex, which chain the Int16-based parsers with the unpadded formatters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using MeterView.Properties;
using StringExtensions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.FileIO;

namespace MeterView
{
	public static class MVHelper
	{
        /// <summary>
        /// Produces a single-line XML string with a declaration, using a serializer built for the
        /// static type T.
        /// </summary>
        public static string Serialize<T>(T value)
        {
            var xmlws = new XmlWriterSettings();
            xmlws.Encoding = Encoding.UTF8; // - encoding formatting
            xmlws.Indent = false; // - single line formatting
            xmlws.OmitXmlDeclaration = false; // - keep opening <?xml...?> tag
            var serializer = new XmlSerializer(typeof(T));
            using (var sw = new StringWriter())
            {
                using (var writer = XmlWriter.Create(sw, xmlws))
                {
                    // The inner using disposes the XmlWriter before sw.ToString() runs, flushing
                    // its buffered output into the StringWriter; reading sw inside that block
                    // could return partial XML.
                    serializer.Serialize(writer, value);
                }
                return sw.ToString();
            }
        }

        public static T Deserialize<T>(string xml)
        {
            // Null or empty input returns default(T): null for reference types, zero or an empty
            // struct for value types.
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }

            var serializer = new XmlSerializer(typeof(T));
            var settings = new XmlReaderSettings();
            // No settings need modifying here
            using (var textReader = new StringReader(xml))
            {
                using (var xmlReader = XmlReader.Create(textReader, settings))
                {
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
        }


        /// <summary>
        /// Goes through the StringWriter overload of ToXml, so the result holds the XmlSerializer's
        /// default formatting rather than Serialize's single-line settings.
        /// </summary>
        public static string ToXmlString<T>(this T input)
        {
            using (var writer = new StringWriter())
            {
                input.ToXml(writer);
                return writer.ToString();
            }
        }
        public static void ToXml<T>(this T objectToSerialize, Stream stream)
        {
            new XmlSerializer(typeof(T)).Serialize(stream, objectToSerialize);
        }
        public static void ToXml<T>(this T objectToSerialize, StringWriter writer)
        {
            new XmlSerializer(typeof(T)).Serialize(writer, objectToSerialize);
        }

        public static string Dec2Hex(int val)
        {
            return val.ToString("X");
        }
        public static string Hex2DecString(string strHex)
        {
            string StrTmp = "";

            // Cuts the text after the first "03" and keeps that token, e.g. "41 42 03 45" becomes
            // "41 42 03" and then yields "AB" followed by the char with code 3.
            if (strHex.IndexOf("03") >= 0 && strHex.Length > (strHex.IndexOf("03") + 2))
            { strHex = strHex.Remove(strHex.IndexOf("03") + 2, strHex.Length - strHex.IndexOf("03") - 2); }

            foreach (var item in strHex.Split(' '))
            {
                if ((!(item.Length == 0)))
                {
                    // Each space-separated token is one hex code point; the doubled spaces that
                    // Split returns as empty items are skipped above.
                    int intValue = Convert.ToInt32(item, 16);
                    string strCharValue = char.ConvertFromUtf32(intValue);
                    StrTmp += strCharValue;
                }
            }
            return StrTmp;
        }

        public static int Hex2Dec(string strHex)
        {
            // Parses as Int16, so at most four hex digits fit, and values from 8000 up come back
            // negative: "FFFF" gives -1.
            return Convert.ToInt16(strHex, 16);
        }

        static byte[] HexStringToByteArray(string s)
        {
            s = s.Replace(" ", "");
            // Two digits per byte after spaces are removed; an odd digit count makes the final
            // Substring run past the end and throw.
            var buffer = new byte[s.Length / 2];
            for (var i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }

        static string ByteArrayToHexString(byte[] data)
        {
            var sb = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
                sb.Append(Convert.ToString(b, 16).PadLeft(2, '0').PadRight(3, ' '));
            return sb.ToString().ToUpper();
        }

        public static string DecodeData(string dataToDecode)
        {
            string retVal = "";
            for (int x = 0; x < dataToDecode.Length; x += 2)
            {
                // Reverses EncodeData pair by pair: "26" is 38, 38 XOR 82 is 116, and 116 - 19 is
                // 97, the char 'a'.
                int intHolder = Hex2Dec(dataToDecode.Substring(x, 2)) ^ 82;
                retVal += Strings.Chr(intHolder - 19);
            }
            return retVal;
        }

        public static string EncodeData(string dataToEncode)
        {
            string retVal = "";
            for (int x = 0; x < dataToEncode.Length; x++)
            {
                // In C# + binds tighter than ^, so the code is (Asc + 19) XOR 82: 'a' is 97, plus
                // 19 is 116, XOR 82 is 38, hex "26".
                int intHolder = (Strings.Asc(dataToEncode.Substring(x, 1))) + 19 ^ 82;
                retVal += Strings.Right(Dec2Hex(intHolder), 2);
            }
            return retVal;
        }
        //this routine uses 2's compliment, logically NOT the value then add 1
        public static string CheckSum(string str)
        {
            int iTotal = 0;
            for (int x = 0; x < str.Length; x++)
            {
                iTotal += Convert.ToChar(str.Substring(x, 1));
            }
            
            // The sum of char codes plus this result is zero modulo 256: for "AB" the sum is 131,
            // iResult is -131, and -131 & 255 is 125, hex 7D.
            int iResult= ~iTotal +1;

            return ("0" + (iResult & 255).ToString("X")).Right(2);
        }
        public static string HexToString(string hexValue)
        {
            string strValue = "";
            for (int i = 0; i < hexValue.Length; i += 4)
            {
                // Each char takes exactly four hex digits, so the length must be a multiple of
                // four; short parsing makes 8000 to FFFF negative, and Convert.ToChar rejects
                // negative values.
                int value = short.Parse(hexValue.Substring(i, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                strValue += Convert.ToChar(value).ToString();

            }
            return strValue;

        }
        public static string TextToHex(string text)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in text)
            {
                // Digits are lowercase and unpadded, so 'A' gives "41" but a newline gives just
                // "a"; the output cannot be split back into fixed-width groups for HexToString.
                result.Append(Convert.ToString((int)c, 16));
            }

            return result.ToString();
        }

        static string Dec2Bin(int val)
        {
            return Convert.ToString(val, 2);
        }
        public static int Bin2Dec(string strBin)
        {
            // Int16 parsing limits the input to 16 bits; sixteen 1s give -1.
            return Convert.ToInt16(strBin, 2);
        }
        public static string Hex2Bin2(string strHex)
        {
            // Leading zeros are lost: "0F" gives 15 and then "1111". A value read as negative,
            // such as "FFFF", formats as 32 ones, because Dec2Bin takes an int.
            return Dec2Bin(Hex2Dec(strHex));
        }

        public static string Hex2Bin(string strHex)
        {

            string strBin = "";
            string strTmp = "";
            // Maps each digit to exactly four bits, keeping leading zeros ("0F" gives "00001111");
            // only uppercase A to F are matched.
            for (int i = 0; i <= strHex.Length - 1; i++)
            {
                switch (strHex[i])
                {
                    case '0':
                        strBin = "0000";
                        break;
                    case '1':
                        strBin = "0001";
                        break;
                    case '2':
                        strBin = "0010";
                        break;
                    case '3':
                        strBin = "0011";
                        break;
                    case '4':
                        strBin = "0100";
                        break;
                    case '5':
                        strBin = "0101";
                        break;
                    case '6':
                        strBin = "0110";
                        break;
                    case '7':
                        strBin = "0111";
                        break;
                    case '8':
                        strBin = "1000";
                        break;
                    case '9':
                        strBin = "1001";
                        break;
                    case 'A':
                        strBin = "1010";
                        break;
                    case 'B':
                        strBin = "1011";
                        break;
                    case 'C':
                        strBin = "1100";
                        break;
                    case 'D':
                        strBin = "1101";
                        break;
                    case 'E':
                        strBin = "1110";
                        break;
                    case 'F':
                        strBin = "1111";
                        break;
                }
                strTmp = strTmp + strBin;

            }

            return strTmp;
        }

        public static string Bin2Hex(string strBin)
        {
            // "11111111" gives 255, then "FF".
            return Dec2Hex(Bin2Dec(strBin));
        }

        public static float Hex2Float(string hexVal)
        {
            // GetBytes and ToSingle use the same machine byte order, so the hex is read as raw
            // IEEE 754 bits: "3F800000" gives 1.0.
            return BitConverter.ToSingle(BitConverter.GetBytes(uint.Parse(hexVal, System.Globalization.NumberStyles.AllowHexSpecifier)), 0);
        }

        public static float HexToFloat(string hexVal)
        {
            try
            {
                var L = 0;
                var k = 0;

                var value = new byte[4];

                // Each pair of digits fills the next byte from the front; fewer than eight digits
                // leave trailing zero bytes, so "3F80" reads as "3F800000".
                for (L = 0; L <= hexVal.Length - 1; L += 2)
                {
                    value[k] = byte.Parse(hexVal[L].ToString() + hexVal[L + 1].ToString(), System.Globalization.NumberStyles.HexNumber);
                    k += 1;
                }

                // The input is read as big-endian; reversing it suits ToSingle on a little-endian
                // machine, turning 3F 80 00 00 into 00 00 80 3F, which is 1.0.
                Array.Reverse(value);
                return BitConverter.ToSingle(value, 0);
            }
            catch (Exception e)
            {
                // Odd lengths, more than eight digits and non-hex characters all end here as a
                // FormatException that wraps the original error.
                throw new FormatException("The supplied hex value is either empty or in an incorrect format.  Use the following format: 00000000", e);
            }
        }
        public static string FloatToHex(float SngValue)
        {
            var hex = string.Empty;
            var value = BitConverter.GetBytes(SngValue);
            if (value.Length % 4 != 0)
            {
                throw new ArgumentException("FloatToHex input must be divisible by 4.");
            }


            // Mirrors HexToFloat, so 1.0f yields "3F800000" with two uppercase digits per byte.
            Array.Reverse(value);
            var strHex = new StringBuilder();

            foreach (var piece in value)
            {
                strHex.AppendFormat("{0:X2}", piece);
            }

            return strHex.ToString();
        }

        public static byte[] StringToByteArray(string hex)
        {
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                // i << 1 is the index of the high digit of byte i: "1F" gives (1 << 4) + 15 = 31.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }
        public static int GetHexVal(char hex)
        {
            int val = hex;
            //For uppercase A-F letters:
            return val - (val < 58 ? 48 : 55);
        }
        public static string MoveDecimalPoint(string value, int position)
        {
            string strValue = string.Empty;
            string strSign = string.Empty;
            double dblTest;
            if (double.TryParse(value, out dblTest) == false)
            {
                //this shouldn't happen since we are currently only calling this on record that
                //have DP cols
                return value;
            }
            // A leading char that is not a digit is taken as a sign and stripped; only "-" is put
            // back, so "+5" and "-5" become "5" and "-5".
            if (double.TryParse(value.Substring(0, 1), out dblTest) == false)
            {
                strSign = value.Substring(0, 1);
                value = value.Substring(1, value.Length - 1);
                if (strSign != "-")
                    strSign = "";
            }

            value = value.Replace(".", "");

            // Left-pads the point-free digits to at least four, so "12.5" becomes "0125" before
            // the point is placed.
            do
            {
                if (value.Length < 4)
                    value = "0" + value;
            }
            while (value.Length < 4);
            // The old point position is ignored and the point is placed so that `position` digits
            // follow it in a four-digit field: "0125" gives 125, "12.5", "1.25" or "0.125" for
            // positions 0 to 3, with up to two leading zeros dropped in cases 1 and 2.
            switch (position)
            {
                case 0:
                    {
                        int n;
                        bool isNumeric = int.TryParse(value, out n);
                        if (isNumeric == true)
                            return strSign + n.ToString();
                        else
                            return strSign + value;
                    }
                case 1:
                    {
                        value = value.Substring(0, 3) + "." + value.Substring(3, 1);
                        if (value.IndexOf("0") == 0)
                            value = value.Substring(1);
                        if (value.IndexOf("0") == 0)
                            value = value.Substring(1);
                        break;
                    }
                case 2:
                    {
                        value = value.Substring(0, 2) + "." + value.Substring(2, 2);
                        if (value.IndexOf("0") == 0)
                            value = value.Substring(1);
                        break;
                    }
                case 3:
                    {
                        value = value.Substring(0, 1) + "." + value.Substring(1, 3);
                        break;
                    }
            }
            // Other position values return the padded digits with no point.
            return strSign + value;
        }

        public static int GetDecimalPointPosition(string dpString)
        {
            int iNumDecimals = 0;
            // The result is the count of characters before the first point: "123.45" gives 3, and
            // a point at the start or no point gives 0.
            if (dpString.IndexOf(".") > 0)
            {
                iNumDecimals = dpString.IndexOf(".");
            }
            return iNumDecimals;
        }
        public static int CountStringOccurrences(string text, string pattern)
        {
            // Loop through all instances of the string 'text'.
            int count = 0;
            int i = 0;
            while ((i = text.IndexOf(pattern, i)) != -1)
            {
                // Skipping past each match counts only non-overlapping hits: "aaaa" with "aa"
                // gives 2.
                i += pattern.Length;
                count++;
            }
            return count;
        }

        public static void InvokeEx<T>(this T @this, Action<T> action) where T : ISynchronizeInvoke
        {
            // Invoke blocks until the action has run on the thread that owns the object.
            if (@this.InvokeRequired)
            {
                @this.Invoke(action, new object[] { @this });
            }
            else
            {
                action(@this);
            }
        }
        public static void BeginInvokeEx<T>(this T @this, Action<T> action) where T : ISynchronizeInvoke
        {
            if (@this.InvokeRequired)
            {
                // Queues the action and returns at once when called off the owning thread; on that
                // thread it runs synchronously before returning.
                @this.BeginInvoke(action, new object[] { @this });
            }
            else
            {
                action(@this);
            }
        }
        public static void FireEvent(object onMe, string invokeMe, params object[] eventParams)
        {
            // Finds only a non-public instance field declared on the runtime type of onMe, such as
            // the backing field of a field-like event; if no such field is found, mInfo is null
            // and the next line throws.
            var mInfo = onMe.GetType().GetField(invokeMe, BindingFlags.NonPublic | BindingFlags.Instance);
            var mValue = (MulticastDelegate)mInfo.GetValue(onMe);
            // A null delegate means no subscribers, so nothing is called.
            if (mValue == null) return;
            Delegate[] dReceivers = mValue.GetInvocationList();
            foreach (Delegate dEvent in dReceivers)
                dEvent.Method.Invoke(dEvent.Target, eventParams);
        }
        public static void RemoveClickEvents<T>(T Value)
        {
            // Get Control click event keys
            var EventClick = typeof(Control).GetField("EventClick", BindingFlags.NonPublic | BindingFlags.Static).GetValue(Value);
            // Get events from control
            EventHandlerList Events = (EventHandlerList)Value.GetType().GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Value, null);
            // remove click events
            Events.RemoveHandler(EventClick, Events[EventClick]);
        }
        /// <summary>
        /// Both parsers use the current culture.
        /// </summary>
        public static bool IsNumeric(string value, bool enforceInteger = false)
        {

            bool returnValue = false;
            // The presence of a point decides the parser, so "1.5" is checked as a double and "15"
            // must fit in an int; with enforceInteger both must fit in an int.
            if (enforceInteger == false && value.Contains(".") == true)
            {
                double dblValue;
                if (double.TryParse(value, out dblValue) == false)
                    return returnValue;
            }
            else
            {
                int intValue;
                if (int.TryParse(value, out intValue) == false)
                    return returnValue;
            }
            return true;
        }

        //To easily serialize to a json string from an obj:            
        public static string ToJSON<T>(this T obj)
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                // WriteObject emits UTF-8 bytes, so decoding the buffer with UTF8 returns the JSON
                // text.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                serializer.WriteObject(stream, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
            finally
            {
                stream.Close();
                stream.Dispose();
            }
        }
        //To easily deserialize back from a json string to an obj:
        public static T FromJSON<T>(string jsonString)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
                // The JSON text is turned back into UTF-8 bytes because ReadObject on a stream
                // expects encoded input.
                return (T)serializer.ReadObject(stream);
            }
            finally
            {
                stream.Close();
                stream.Dispose();
            }

        }

        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // FileShare.None asks for exclusive access, so the open fails with an IOException
                // while any other handle is open; a missing file also throws an IOException and is
                // reported as locked.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                // The probe handle is released at once, so the answer can be out of date as soon
                // as the method returns.
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Runs the updater on the control's UI thread, avoiding calls on a disposed control
        /// </summary>
        /// <param name="uiElement">the control/form/window process, but make sure it is the main!</param>
        /// <param name="updater">a SINGULAR delegate that only has one function thank u</param>
        /// <param name="forceSynchronous">job done right</param>
        public static void SafeInvoke(this Control uiElement, Action updater, bool forceSynchronous)
        {
            // make sure uiElement exists
            if (uiElement == null)
            {
                throw new ArgumentNullException(nameof(uiElement));
            }

            // Off the UI thread, the call re-enters itself on the control's thread so that the
            // IsDisposed check and the updater run there; forceSynchronous chooses between waiting
            // with Invoke and queueing with BeginInvoke.
            if (uiElement.InvokeRequired)
            {
                if (forceSynchronous)
                {
                    uiElement.Invoke((Action)(() => { uiElement.SafeInvoke(updater, forceSynchronous); }));
                }
                else
                {
                    uiElement.BeginInvoke((Action)(() => { uiElement.SafeInvoke(updater, forceSynchronous); }));
                }
            }
            else
            {
                // On the asynchronous path this exception is raised on the UI thread, not to the
                // original caller.
                if (uiElement.IsDisposed)
                {
                    throw new ObjectDisposedException("Control is already disposed.");
                }
                updater();
            }

        }

        public static void CreateEventLogFile()
        {
            // Builds a path under the user's local application data, using the CompanyName setting
            // as a subfolder above Logs.
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + Properties.Settings.Default.CompanyName + @"\Logs";
            try
            {
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                string file = $@"{dir}\eventlog.dat";
                if (!File.Exists(file))
                    File.Create(file).Dispose();
            }
            catch (Exception ex)
            {
                // Only the original message is kept; the original exception is not attached as the
                // inner exception.
                throw new ApplicationException("Exception creating event log file: " + ex.Message);
            }
        }

    }
}
