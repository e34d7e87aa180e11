using System;
using System.Threading;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Util
{
    /// <summary>
    /// When a service ticks: first after DueTime, then Period after the end of each tick.
    /// </summary>
    public class TimerOptions
    {
        public TimeSpan DueTime { get; set; }
        public TimeSpan Period { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Runs tick on the timer until the returned timer is disposed; ticks never overlap, and a
        /// failed tick is logged while the next one runs all the same.
        /// </summary>
        public Timer Start(Action tick)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                try
                {
                    tick();
                }
                catch (Exception exception)
                {
                    Logger.Error(exception);
                }
                timer.Change(Period, Timeout.InfiniteTimeSpan);
            });
            timer.Change(DueTime, Timeout.InfiniteTimeSpan);
            return timer;
        }
    }
}
