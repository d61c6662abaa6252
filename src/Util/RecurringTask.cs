/*
 * Repeats an action on the platform timer at a fixed interval; Start does nothing while already
 * running, and Stop only clears a flag read at the next tick.
 */
using System;
using Xamarin.Forms;

namespace VelriTor.Util
{
    public class RecurringTask
    {
        private bool _isRecurringTaskRunning;
        private int _generation;
        private readonly Action _task;
        private readonly TimeSpan _interval;

        public RecurringTask(Action task, TimeSpan interval)
        {
            _task = task;
            _interval = interval;
        }

        public void Start()
        {
            if (_isRecurringTaskRunning)
            {
                return;
            }

            _isRecurringTaskRunning = true;
            // Each Start bumps the generation, so after Stop then Start, the older timer sees a
            // newer value and ends instead of running alongside.
            var generation = ++_generation;

            Device.StartTimer(_interval, () =>
            {
                if (_isRecurringTaskRunning && generation == _generation)
                {
                    _task();
                    return true;
                }

                return false;
            });
        }

        public void Stop()
        {
            _isRecurringTaskRunning = false;
        }
    }
}
