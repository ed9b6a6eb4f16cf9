using System;

namespace MeterView
{
    /// <summary>
    /// One log event: when it happened (a Windows file time), its level and description, the tag
    /// of its source and the text.
    /// </summary>
    public class LoggerMessage
    {
        public long time;
        public int level;
        public string level_desc;
        public string tag;
        public string message;

        public LoggerMessage(int level, string level_desc, string tag, string message)
        {
            this.time = DateTime.Now.ToFileTime();
            this.level = level;
            this.level_desc = level_desc;
            this.tag = tag;
            this.message = message;
        }
    }

    /// <summary>
    /// Base of the log event handlers: a message handed to publish reaches the handler's log, and
    /// shutdown lets the handler release what it holds.
    /// </summary>
    public abstract class LoggerEventHandler
    {
        public void publish(LoggerMessage message)
        {
            log(message);
        }

        public void shutdown()
        {
            onShutdown();
        }

        protected abstract void log(LoggerMessage message);

        protected abstract void onShutdown();
    }
}
