using System.Threading;

namespace MeterView
{
    /// <summary>
    /// A count that can be read and incremented from several threads.
    /// </summary>
    public class Counter
    {
        private int count;

        public static explicit operator int(Counter c)
        {
            return Interlocked.CompareExchange(ref c.count, 0, 0);
        }

        public static explicit operator Counter(int i)
        {
            return new Counter { count = i };
        }

        public static Counter operator ++(Counter c)
        {
            Interlocked.Increment(ref c.count);
            return c;
        }
    }
}
