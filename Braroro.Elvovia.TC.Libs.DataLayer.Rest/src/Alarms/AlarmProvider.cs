/*
 * Sends alarms to the REST service one asset at a time. Insert takes alarms grouped by asset uid
 * and looks each asset up in the status map to find its REST path segment. It maps the group into
 * an AlarmCollectionDto, serializes that to JSON and passes it to the insert command. The call
 * returns true only when every group was sent.
 */
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.DataLayer.Alarms;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.StatusMap;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Rest.Alarms
{
    public class AlarmProvider : IAlarmProvider
    {
        /// <summary>
        /// Gives the asset type for each uid, which decides the REST path segment.
        /// </summary>
        private readonly IStatusMap statusMap;
        private readonly IJsonSerializer jsonSerializer;
        private readonly IMapperResolver mapper;
        /// <summary>
        /// Injected as an IInsertCommand; Execute takes the asset type, the uid and the JSON
        /// content.
        /// </summary>
        private readonly ICommand command;

        public AlarmProvider(
        IStatusMap statusMap,
        IJsonSerializer jsonSerializer,
        IMapperResolver mapper,
        IInsertCommand command)
        {
            this.statusMap = statusMap ??
                throw new ArgumentNullException(nameof(statusMap));
            this.jsonSerializer = jsonSerializer ??
                throw new ArgumentNullException(nameof(jsonSerializer));
            this.mapper = mapper ??
                throw new ArgumentNullException(nameof(mapper));
            this.command = command ??
                throw new ArgumentNullException(nameof(command));
        }

        /// <summary>
        /// Groups are handled independently: a group that can't be sent doesn't stop later groups,
        /// it only makes the final result false. An empty sequence returns true.
        /// </summary>
        public bool Insert(IEnumerable<IGrouping<string, Alarm>> value)
        {
            bool result = true;

            foreach (var group in value)
            {
                // Get items
                var collection = new AlarmCollection();
                var items = new List<Alarm>();
                foreach (var alarm in group)
                {
                    items.Add(alarm);
                }

                collection.Items = items;

                // The group key is the asset uid and is used both for the lookup and in the
                // endpoint path.
                var uid = group.Key;
                var asset = statusMap.Asset.Get(uid);
                // An asset that isn't in the status map, or whose type has no REST path, leaves
                // assetType empty, and the send check below then skips the group.
                var assetType = asset != null ? GetRestAssetType(asset.Type) : "";

                // Map
                var dto = mapper.Map<AlarmCollectionDto>(collection);

                // Serialize
                var content = jsonSerializer.Serialize(dto);

                // Send
                var sent = false;
                // The group is sent only when the uid, the REST asset type and the content are all
                // non-empty. For example, an asset of a type that isn't in Constants.RestAssetType
                // is never sent, and sent stays false.
                if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(assetType) && !string.IsNullOrEmpty(content))
                {
                    sent = command.Execute(assetType, uid, content);
                }

                // The result only ever changes from true to false, so a single unsent group makes
                // the whole call return false.
                if (!sent)
                {
                    result = sent;
                }
            }

            return result;
        }

        public Alarm InsertAlarmId(AssetType type, Alarm alarm)
        {
            return null;
        }

        public Alarm InsertAlarmInstances(AssetType type, Alarm alarm)
        {
            return null;
        }

        public bool InsertParameter(AssetType type, Alarm alarm)
        {
            return true;
        }

        [SuppressMessage("Design", "CA1062", Justification = "<alarm>")]
        public IEnumerable<Alarm> Select(AssetType type, int alarmInstanceId)
        {
            return new List<Alarm>();
        }

        public IEnumerable<Alarm> Select(AssetType type, string guid)
        {
            return new List<Alarm>();
        }

        public IEnumerable<Alarm> Select(
            AssetType type,
            string guid,
            string code,
            string description,
            DateTime endTime)
        {
            return new List<Alarm>();
        }

        public IEnumerable<Alarm> Select(AssetType type, string guid, string code)
        {
            return new List<Alarm>();
        }

        public IEnumerable<Parameter> SelectParameter(AssetType type, int alarmInstanceId)
        {
            return new List<Parameter>();
        }

        public bool TryUpdateBlockedAlarm(AssetType type, Alarm alarm)
        {
            return true;
        }

        public bool UpdateCount(AssetType type, Alarm alarm)
        {
            return true;
        }

        public bool UpdateEndTime(AssetType type, Alarm alarm)
        {
            return true;
        }
        public IEnumerable<Alarm> AlarmGetCreateServiceRequest(AssetType type, int alarmInstanceId)
        {
            return new List<Alarm>();
        }
        public IEnumerable<Alarm> Select(AssetType type, DateTime endTime)
        {
            return new List<Alarm>();
        }

        /// <summary>
        /// Looks up the REST path segment for an asset type, so Detection gives detectors. A type
        /// that isn't in the table returns an empty string, which Insert treats as not sendable.
        /// </summary>
        private static string GetRestAssetType(AssetType key)
        {
            if (!Constants.RestAssetType.ContainsKey(key))
            {
                // Not configured for REST
                return "";
            }

            return Constants.RestAssetType[key];
        }
    }
}
