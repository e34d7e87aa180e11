using System;
using System.Threading;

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
        /// Runs tick on the timer until the returned timer is disposed; ticks never overlap.
        /// </summary>
        public Timer Start(Action tick)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                tick();
                timer.Change(Period, Timeout.InfiniteTimeSpan);
            });
            timer.Change(DueTime, Timeout.InfiniteTimeSpan);
            return timer;
        }
    }
}
