using System;
using System.IO;
using System.Text;

namespace MeterView
{
    /**
     * This class implements a simple file based log event handler in a format
     * similar to that used by many tool vendors.
     * This log output should be human readable, as well as machine readable
     * such that tools can easily parse out fields for filtering, etc.
     */
    public class BasicFileLogEventHandler : LoggerEventHandler
    {
        StreamWriter stream = null;
        bool append = true;
        string filename = null;
 
        /** Initialize the class
         * @param filename the name of the file to write to */
        public BasicFileLogEventHandler(string filename)
        {
               if (filename != null)
            {
                this.filename = filename;

                FileMode mode;

                if (append)
                {
                    mode = FileMode.Append;
                }
                else
                {
                    mode = FileMode.Create;
                }
         
                // FileShare.Read lets other processes read the log while it is held open.
                FileStream fileStream = new FileStream(filename, mode, FileAccess.Write, FileShare.Read);
                
                // With a 4096-byte buffer, lines may reach disk only when the buffer fills or
                // onShutdown flushes.
                stream = new StreamWriter(fileStream, Encoding.UTF8, 4096);
            }
        }

        protected override void log(LoggerMessage message) {
            if (stream == null) {
                // Without a file name, messages are dropped.
                return;
            }
            // message.time is a Windows file time, shown as local time.
            DateTime dtime = DateTime.FromFileTime(message.time);
            string timeval = dtime.ToString();
            // Produces "[time [level:desc (tag)] text ]" ending in CRLF.
            stream.Write("[" + timeval + " [" + message.level + ":" + message.level_desc + " (" + message.tag + ")] " + message.message + " ]\r\n");
        }

        protected override void onShutdown() {
            if (stream != null) {
                stream.Flush();
                stream.Close();
            }
        }

        /** Allow the mode to be changed. An open file is opened again in the new mode, so false
         * empties it.
         * @param flag true for append mode (default) or false. */
        public void setAppend(bool flag) {
            this.append = flag;
            if (stream != null) {
                stream.Close();
                stream = new StreamWriter(filename, flag, Encoding.UTF8, 4096);
            }
        }
        /** Get the mode */
        public bool getAppend() {
            return append;
        }
    }
}
