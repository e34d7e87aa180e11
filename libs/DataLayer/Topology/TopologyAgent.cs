using System;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataModels.Topology;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Topology
{
    public interface ITopologyAgent
    {
        Node[] SelectNodes();

        /// <summary>
        /// The arcs with their geometry.
        /// </summary>
        TopographyArc[] SelectArcs();
    }

    /// <summary>
    /// Reads the road network from the node, arc and arc_geometry tables.
    /// </summary>
    public class TopologyAgent : ITopologyAgent
    {
        private readonly string connectionString;

        public TopologyAgent(IDatabaseUseConfig config)
        {
            connectionString = (config ?? throw new ArgumentNullException(nameof(config))).ConnectionString;
        }

        public Node[] SelectNodes() => Database.Query(connectionString,
            "SELECT id, latitude, longitude FROM node ORDER BY id",
            r => new Node { Id = (uint)r.GetInt64(0), Latitude = r.GetDouble(1), Longitude = r.GetDouble(2) });

        public Arc[] SelectArcRows() => Database.Query(connectionString,
            "SELECT code, start_node, end_node, length FROM arc ORDER BY code",
            r => new Arc { Code = (uint)r.GetInt64(0), StartNode = (uint)r.GetInt64(1), EndNode = (uint)r.GetInt64(2), Length = r.GetFloat(3) });

        public ArcGeometry[] SelectArcGeometries() => Database.Query(connectionString,
            "SELECT arc_code, sequence, latitude, longitude FROM arc_geometry ORDER BY arc_code, sequence",
            r => new ArcGeometry { ArcCode = (uint)r.GetInt64(0), Sequence = r.GetInt32(1), Latitude = r.GetDouble(2), Longitude = r.GetDouble(3) });

        public TopographyArc[] SelectArcs() => ArcNetwork.ToTopographyArcs(SelectArcRows(), SelectArcGeometries());
    }
}
