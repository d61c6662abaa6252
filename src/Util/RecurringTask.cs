using System;
using Xamarin.Forms;

namespace VelriTor.Util
{
    public class RecurringTask
    {
        private bool _isRecurringTaskRunning;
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

            Device.StartTimer(_interval, () =>
            {
                if (_isRecurringTaskRunning)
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
