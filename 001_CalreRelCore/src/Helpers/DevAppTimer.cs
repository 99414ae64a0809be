using System;
using Xamarin.Forms;

namespace CalreRel.Core.Helpers
{
    /// <summary>
    /// A restartable timer on the UI thread: calls the callback every interval while running.
    /// </summary>
    public class DevAppTimer
    {
        private readonly TimeSpan _interval;
        private readonly Action _callback;
        private int _generation;

        public DevAppTimer(TimeSpan interval, Action callback)
        {
            _interval = interval;
            _callback = callback;
        }

        public bool Running { get; private set; }

        public void Start()
        {
            if (Running)
                return;
            Running = true;
            // A Stop followed by a Start must not leave the old tick loop alive.
            var generation = ++_generation;
            Device.StartTimer(_interval, () =>
            {
                if (!Running || generation != _generation)
                    return false;
                _callback?.Invoke();
                return Running && generation == _generation;
            });
        }

        public void Stop() => Running = false;
    }
}
