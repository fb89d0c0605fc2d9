using System.Diagnostics;

namespace LANNOTRA
{
    //====================================================================
    //  Name: HiResTimer
    //  Function: time base of the command loops
    //  Value: milliseconds since the program started
    //  Frequency: counts of Value per second
    //====================================================================
    public class HiResTimer
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public long Value
        {
            get { return clock.ElapsedMilliseconds; }
        }

        public long Frequency
        {
            get { return 1000; }
        }
    }
}
