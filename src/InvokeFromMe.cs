/*
 * Holds a single event, RaiseMe, typed as a System.Timers elapsed handler.
 */
using System.Timers;

namespace MeterView
{
    public class InvokeFromMe
    {
        public event ElapsedEventHandler RaiseMe;
    }
}
