/*
 * Buffers text log messages in memory and appends them to eventlog.dat under the user's local
 * application data folder. The singleton is built on the first read of Instance, which also
 * prepares the file and moves a large one aside. LogEvent then queues each message as an MVLog and
 * decides whether to write the queue out now. FlushLog drains the queue in arrival order, one
 * tab-separated line per message, and MVLog stamps each message with its creation time to the
 * minute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Windows.Forms;

namespace MeterView
{
    public class MVLogger
    {
        private static MVLogger _instance = null;
        private static Queue<MVLog> logQueue;
        private TextBox loggerTextBox = new TextBox();

        // configurations
        private static int MaxLogSize = 512; // flush once the file reaches 512 bytes
        private static int MaxLogAge = 120;  // max age 120 seconds
        private static int queueSize = 500; // queue up to 500 msgs
        private static string logDir;
        private static string logFileName;

        // state variables
        private static DateTime LastFlushed = DateTime.Now;

        private MVLogger() {
            // The folder is the local application data folder, then the company name from
            // settings, then Logs.
            logDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + Properties.Settings.Default.CompanyName + @"\" + @"Logs";
            logFileName = Path.Combine(logDir, "eventlog.dat");

            // file is created on app startup
            if (File.Exists(logFileName)) {
                FileInfo fi = new FileInfo(logFileName);
                long size = fi.Length;
                // A file over 50000 bytes is moved to eventlog.da_, replacing any earlier copy, so
                // at most one old log is kept; the new eventlog.dat is not created here but when
                // the next event is logged.
                if (size > 50000L) {
                    if (File.Exists(logDir + @"\eventlog.da_")) {
                        File.Delete(logDir + @"\eventlog.da_");
                    }
                    File.Copy(logFileName, logDir + @"\eventlog.da_");
                    File.Delete(logFileName);
                }
            }
            else {
                if (!Directory.Exists(logDir)) {
                    Directory.CreateDirectory(logDir);
                }
              
                // Dispose releases the handle File.Create returns, so later appends can open the
                // file.
                File.Create(logFileName).Dispose();
            }
        }

        public static MVLogger Instance {
            get {
                // The queue is created only after the constructor, so LogEvent and FlushLog need
                // Instance to have been read first.
                if (_instance == null) {
                    _instance = new MVLogger();
                    logQueue = new Queue<MVLog>();
                }
                return _instance;
            }
        }
        /// <summary>The eventlog.dat the instance writes to.</summary>
        public static string LogFileName {
            // Null until Instance has first been read.
            get { return logFileName; }
        }
        public void SetLoggerControl(TextBox textBox) {
            this.loggerTextBox = textBox;
        }
        public void LogEvent(string message, bool forceFlush=false) {
            // The queue is also the lock object, so concurrent callers enqueue and flush one at a
            // time.
            lock (logQueue) {
                MVLog log = new MVLog(message);
                logQueue.Enqueue(log);
                // The || short-circuits, so a forced or full-queue flush skips DoPeriodicFlush and
                // leaves LastFlushed unchanged.
                if ((forceFlush == true) ||  (logQueue.Count >= queueSize) || DoPeriodicFlush()) {
                    FlushLog();
                }
            }
        }
        private bool DoPeriodicFlush() {
            try {
                if (File.Exists(logFileName) == false) {
                    File.Create(logFileName).Dispose();
                }

               
                    FileInfo fi = new FileInfo(logFileName);
                    long bytes = fi.Length;
                    // Example: with the file at 600 bytes this is true on every call, so each
                    // later event is written at once; below 512 bytes, a write waits for 120
                    // seconds since LastFlushed.
                    if ((DateTime.Now - LastFlushed).TotalSeconds >= MaxLogAge ||
                        bytes >= MaxLogSize) {
                        LastFlushed = DateTime.Now;
                        return true;
                    }
                    else {
                        return false;
                    }
                

            }
            catch (Exception e) {
                // Any file error reaches the LogEvent caller as an ApplicationException that
                // carries only the original message text.
                throw new ApplicationException("Exception caught in MVLogger::DoPeriodicFlush: " + e.Message);
            }
        }
        public void FlushLog() {
            while (logQueue.Count > 0) {
                MVLog log = logQueue.Dequeue();

                // The file is opened and closed once per entry, so each line is on disk before the
                // next is dequeued.
                using (FileStream fStream = File.Open(logFileName, FileMode.Append, FileAccess.Write)) {
                    using (StreamWriter writer = new StreamWriter(fStream)) {
                        writer.WriteLine(string.Format("{0}\t{1}", log.LogDateTime, log.Message));
                    }
                }
            }
        }
    }


    public class MVLog 
    {
        public string Message { get; set; }
        public string LogDateTime { get; set; }
        public int Severity { get; set; }
        public int ErrCode { get; set; }

        public MVLog(string message)
        {
            this.Message = message;
            // Entries made within the same minute share one timestamp; Severity and ErrCode stay 0
            // with this constructor.
            LogDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm");

        }

        public MVLog(int errCode, int severity, string message)
        {
            this.Message = message;
            LogDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm");
            this.ErrCode = errCode;
            this.Severity = severity;
        }
    }
}
