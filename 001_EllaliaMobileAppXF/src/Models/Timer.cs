using System;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// Runs an action every interval, on a worker thread, from Start until Stop.
    /// </summary>
    public class Timer
    {
        private readonly Action _callback;
        private readonly TimeSpan _interval;
        private System.Threading.Timer _timer;

        public Timer(Action callback, TimeSpan interval)
        {
            _callback = callback;
            _interval = interval;
        }

        public void Start()
        {
            Stop();
            _timer = new System.Threading.Timer(_ => _callback(), null, _interval, _interval);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
