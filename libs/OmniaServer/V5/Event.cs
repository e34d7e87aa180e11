/*
 * A plain data model of an event, made only of settable properties. It nests status, category,
 * priority, source, location and start and end times as small objects, and reuses the V3 type and
 * subtype and the V4 lane situation. The two times derive from EventTime so they compare by their
 * nullable value. List properties start empty, while nested objects start null until set.
 */
using System;
using System.Collections.Generic;
using Braroro.Italia.TC.Libs.GeoJson;
using OmniaServer.DataLayer.V4.Events;

namespace OmniaServer.DataLayer.V5.Events
{
    public class Event
    {
        public string Uuid { get; set; }
        /// <summary>
        /// Given by the server to an event it stores.
        /// </summary>
        public string EventCode { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        public string Details { get; set; }
        public Status Status { get; set; }
        public Category Category { get; set; }
        public Classification Classification { get; set; }
        public Source Source { get; set; }
        public Location Location { get; set; }
        public string WktGeometry { get; set; }
        public StartTime StartTime { get; set; }
        public EndTime EndTime { get; set; }
        /// <summary>
        /// Unlike StartTime and EndTime, this is a bare nullable DateTime, not an EventTime
        /// wrapper.
        /// </summary>
        public DateTime? PlannedStopTime { get; set; }
        public int Reliability { get; set; }
        public bool IsActive { get; set; }
        public bool IsReadOnly { get; set; }
        public bool Published { get; set; }
        public string CreatorUserName { get; set; }
        public string AssigneeUserName { get; set; }
        public string ValidatorUserName { get; set; }
        public Situation IncidentAttributes { get; set; }
        /// <summary>
        /// Attachments and Parameters start as empty lists, so callers can add to them without a
        /// null check.
        /// </summary>
        public List<string> Attachments { get; set; } = new List<string>();
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
    }

    public class Status
    {
        /// <summary>
        /// "A" for active.
        /// </summary>
        public string Id { get; set; }
    }

    public class Category
    {
        /// <summary>
        /// Type and Subtype come from the V3 namespace, and each carries only an integer Id.
        /// </summary>
        public V3.Events.Type Type { get; set; }
        public V3.Events.Subtype Subtype { get; set; }
    }

    public class Classification
    {
        /// <summary>
        /// The priority.
        /// </summary>
        public string Id { get; set; }
    }

    public class Source
    {
        public string Delegate { get; set; }
        public string Processor { get; set; }
    }

    public class Location
    {
        /// <summary>
        /// A <see cref="DataLayer.Events.LocationType"/> name, or "Geometry".
        /// </summary>
        public string Type { get; set; }
        public GeoGeometry Geometry { get; set; }
        /// <summary>
        /// Arcs has no initializer, so it stays null until set, unlike the lists on Event.
        /// </summary>
        public List<ArcProperty> Arcs { get; set; }
    }

    public class ArcProperty
    {
        public ArcProperty()
        {
        }

        public ArcProperty(string id)
        {
            Id = id;
        }

        public string Id { get; set; }
    }

    public class Parameter
    {
        public Parameter()
        {
        }

        public Parameter(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A time that sorts by its value, an absent value first.
    /// </summary>
    public abstract class EventTime : IComparable
    {
        protected EventTime(DateTime? value)
        {
            Value = value;
        }

        public DateTime? Value { get; set; }

        /// <summary>
        /// Nullable.Compare puts null before any value. An argument that is null or not an
        /// EventTime counts as a null value. For example, a time with a value compared with a
        /// string gives 1, and two empty times give 0.
        /// </summary>
        public int CompareTo(object other) => Nullable.Compare(Value, (other as EventTime)?.Value);
    }

    public class StartTime : EventTime
    {
        /// <summary>
        /// The optional argument lets a time be built empty, and such a time sorts before every
        /// time that has a value.
        /// </summary>
        public StartTime(DateTime? value = null)
            : base(value)
        {
        }
    }

    public class EndTime : EventTime
    {
        public EndTime(DateTime? value = null)
            : base(value)
        {
        }
    }
}
