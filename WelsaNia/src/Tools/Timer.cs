using System;
using System.Threading;
using Xamarin.Forms;

namespace WelsaNia.Tools
{
    public class Timer
    {
        private readonly TimeSpan _timeSpan;
        private readonly Action _callback;
        /// <summary>
        /// Per instance, so each Timer has its own token source. Creating or stopping one timer
        /// does not affect the others.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public Timer(TimeSpan timeSpan, Action callback)
        {
            _timeSpan = timeSpan;
            _callback = callback;

            _cancellationTokenSource = new CancellationTokenSource();
        }

        public void Start()
        {
            // The current token is captured at start, so a later Stop cancels it even though the
            // field is then replaced.
            CancellationTokenSource cts = _cancellationTokenSource;

            Device.StartTimer(_timeSpan, () =>
            {
                // Returning false ends the Device.StartTimer loop. Cancellation takes effect only
                // at the next tick.
                if (cts.IsCancellationRequested)
                    return false;

                _callback.Invoke();

                return true;
            });
        }

        public void Stop()
        {
            // Swaps in a fresh source so that a later Start runs again, then cancels the old one.
            Interlocked.Exchange(ref _cancellationTokenSource, new CancellationTokenSource()).Cancel();
        }


    }
}
