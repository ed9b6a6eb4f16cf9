/*
 * Event arguments whose only data is a public meterIndex field.
 */
using System;

namespace MeterView
{
    public class RelaySwitchEventArgs : EventArgs
    {
        public int meterIndex;
    }
}
