using System;
using Braroro.Elvovia.TC.Libs.DataAccess;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Mistic.Measuring
{
    /// <summary>
    /// A measurement of one arc: travel time in seconds, speed in km/h.
    /// </summary>
    public class MeasurementCollectedDto
    {
        public long IdArc { get; set; }
        public DateTime Time { get; set; }
        public float TravelTime { get; set; }
        public float Speed { get; set; }
    }

    /// <summary>
    /// Stores a measurement in the measurement table.
    /// </summary>
    public class MeasurementInsert : ICommand<MeasurementCollectedDto>
    {
        private readonly string connectionString;

        public MeasurementInsert(IDatabaseUseConfig config)
        {
            connectionString = (config ?? throw new ArgumentNullException(nameof(config))).ConnectionString;
        }

        public bool Execute(MeasurementCollectedDto value) => Database.Execute(connectionString,
            "INSERT INTO measurement (id_arc, time, travel_time, speed) VALUES (@p0, @p1, @p2, @p3)",
            value.IdArc, value.Time, value.TravelTime, value.Speed) == 1;
    }
}
