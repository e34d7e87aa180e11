using System;

namespace Examples
{
    /// <summary>
    /// One example a library job, chosen by the first argument.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var rest = args.AsSpan(1).ToArray();
            switch (args[0])
            {
                case "kml":
                    KmlExample.Run(rest);
                    break;
                case "alarms":
                    AlarmsExample.Run(rest);
                    break;
                case "mapmatching":
                    MapMatchingExample.Run(rest);
                    break;
                case "events":
                    EventsExample.Run(rest);
                    break;
                default:
                    Console.Error.WriteLine("usage: kml|alarms|mapmatching|events <input> ...");
                    break;
            }
        }
    }
}
