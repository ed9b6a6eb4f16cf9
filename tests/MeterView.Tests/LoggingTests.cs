/*
 * Checks that the singleton logger appends an event to eventlog.dat, and that the basic file
 * handler writes one bracketed line per message once it is shut down.
 */
using System;
using System.IO;
using Xunit;

namespace MeterView.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void AnEventReachesEventLogDat()
        {
            string message = "test event " + Guid.NewGuid();
            MVLogger.Instance.LogEvent(message, true);
            Assert.EndsWith("eventlog.dat", MVLogger.LogFileName);
            // The unique message is searched for with a leading tab, the separator written before
            // the message text.
            Assert.Contains("\t" + message, Ui.Retry(() => File.ReadAllText(MVLogger.LogFileName)));
        }

        [Fact]
        public void BasicFileLogEventHandlerWritesOneLinePerMessage()
        {
            string file = Path.Combine(Path.GetTempPath(), "mv-basic-" + Guid.NewGuid() + ".log");
            LoggerEventHandler handler = new BasicFileLogEventHandler(file);
            LoggerMessage message = new LoggerMessage(2, "WARN", "comm", "no reply");
            handler.publish(message);
            handler.shutdown();
            // The line holds the time, converted from the message's file time, then the level
            // number, level name and source, then the text.
            Assert.Equal("[" + DateTime.FromFileTime(message.time) + " [2:WARN (comm)] no reply ]\r\n", File.ReadAllText(file));
        }
    }
}
