using System;

namespace Braroro.Elvovia.TC.Libs.Abstractions
{
    public static class Clock
    {
        /// <summary>
        /// The current time in UTC.
        /// </summary>
        public static DateTime Now => DateTime.UtcNow;
    }
}
