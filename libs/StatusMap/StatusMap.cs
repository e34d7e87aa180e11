/*
 * Gives keyed, read-only access to assets, nodes, arcs and arc geometries. Each set is loaded in
 * full the first time one of its lookups is used, then kept in memory. StatusMap pairs each
 * Repository with a loader: assets come from direct SQL, and the rest come through a
 * TopologyAgent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataLayer.Topology;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.DataModels.Topology;

namespace Braroro.Elvovia.TC.Libs.StatusMap
{
    /// <summary>
    /// The devices and the road network, each loaded from the database on first use.
    /// </summary>
    public interface IStatusMap
    {
        IRepository<string, Asset> Asset { get; }
        IRepository<uint, Node> Node { get; }
        IRepository<uint, Arc> Arc { get; }
        IRepository<(uint, int), ArcGeometry> ArcGeometry { get; }
    }

    public interface IRepository<TKey, T>
    {
        /// <summary>
        /// Null when nothing has the key.
        /// </summary>
        T Get(TKey key);

        IEnumerable<T> GetAll();
    }

    public class Repository<TKey, T> : IRepository<TKey, T>
    {
        private readonly Lazy<Dictionary<TKey, T>> items;

        public Repository(Func<IEnumerable<T>> load, Func<T, TKey> key)
        {
            // ToDictionary throws ArgumentException on a duplicate key. Lazy's default mode caches
            // that exception, or any other failure of the load, so every later call rethrows it
            // without reloading.
            items = new Lazy<Dictionary<TKey, T>>(() => load().ToDictionary(key));
        }

        public T Get(TKey key) => items.Value.TryGetValue(key, out var item) ? item : default;

        public IEnumerable<T> GetAll() => items.Value.Values;
    }

    public class StatusMap : IStatusMap
    {
        public StatusMap(IDatabaseUseConfig config)
        {
            var topology = new TopologyAgent(config);
            // Enum.Parse throws when a type column holds a name that is not an AssetType member,
            // and that failure ends the whole asset load.
            Asset = new Repository<string, Asset>(() => Database.Query(config.ConnectionString,
                "SELECT uid, type FROM asset",
                r => new Asset { Uid = r.GetString(0), Type = Enum.Parse<AssetType>(r.GetString(1)) }), a => a.Uid);
            Node = new Repository<uint, Node>(topology.SelectNodes, n => n.Id);
            Arc = new Repository<uint, Arc>(topology.SelectArcRows, a => a.Code);
            // Geometry rows are keyed by arc code and sequence together, so one arc can own many
            // rows.
            ArcGeometry = new Repository<(uint, int), ArcGeometry>(topology.SelectArcGeometries, g => (g.ArcCode, g.Sequence));
        }

        public IRepository<string, Asset> Asset { get; }
        public IRepository<uint, Node> Node { get; }
        public IRepository<uint, Arc> Arc { get; }
        public IRepository<(uint, int), ArcGeometry> ArcGeometry { get; }
    }
}
