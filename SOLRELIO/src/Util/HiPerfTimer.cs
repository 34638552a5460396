using System.Diagnostics;

namespace SOLRELIO.Util
{
    /// <summary>A timeout measured with the high-resolution performance counter.</summary>
    public class HiPerfTimer
    {
        private readonly Stopwatch _Watch = new Stopwatch();
        private long _TimeOut;

        /// <summary>Starts anew; the timer expires after timeOut milliseconds.</summary>
        public void Start(int timeOut)
        {
            _TimeOut = timeOut;
            _Watch.Restart();
        }

        public bool IsExpired
        {
            get { return _Watch.ElapsedMilliseconds >= _TimeOut; }
        }
    }
}
