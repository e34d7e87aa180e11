/*
 * Fetches road occupations and diversion plans as JSON over REST and deserializes each answer into
 * a feature array. A new REST client is built from the QproRest settings on every call, and
 * CoreService calls both getters once per tick. CoordinateConverter turns flat x, y arrays into
 * WGS84: 4326 input passes through, and Web Mercator input is projected through one statically
 * built ProjNET transform.
 */
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft;
using Braroro.Elvovia.TC.Omnia.QproAdapter.Config;
using Braroro.Elvovia.TC.Omnia.QproAdapter.Qpro.DTO;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.QproAdapter.Qpro
{
    public interface IQproAgent
    {
        RoFeature[] GetRoadOccupations();

        TdpFeature[] GetDiversionPlans();
    }

    /// <summary>
    /// Reads the features from the provider's feature endpoints.
    /// </summary>
    public class QproAgent : IQproAgent
    {
        private readonly IAdapterConfig config;
        private readonly IJsonSerializer serializer;

        public QproAgent(IAdapterConfig config, IJsonSerializer serializer)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        public RoFeature[] GetRoadOccupations() => Get<RoFeature>(config.QproRest.RoEndPoint);

        public TdpFeature[] GetDiversionPlans() => Get<TdpFeature>(config.QproRest.TdpEndPoint);

        /// <summary>
        /// Any exception from the request or the deserialization propagates to the caller.
        /// </summary>
        private T[] Get<T>(string endPoint) =>
            serializer.Deserialize<FeatureSet<T>>(new RestClient(config.QproRest).Get(endPoint)).Features.ToArray();
    }

    /// <summary>
    /// WGS84 (4326) stays as it is; Web Mercator (3857, 102100) is converted through ProjNET.
    /// </summary>
    public class CoordinateConverter : ICoordinateConverter
    {
        private static readonly MathTransform webMercator = new CoordinateTransformationFactory()
            .CreateFromCoordinateSystems(ProjectedCoordinateSystem.WebMercator, GeographicCoordinateSystem.WGS84).MathTransform;

        public IEnumerable<double> ToWGS84(int wkid, double[] coordinates)
        {
            if (wkid == 4326)
            {
                // Returns the caller's array itself, not a copy.
                return coordinates;
            }
            if (wkid != 3857 && wkid != 102100)
            {
                throw new NotSupportedException($"Spatial reference {wkid} is not supported");
            }
            var result = new double[coordinates.Length];
            // Values are read as (x, y) pairs. An odd count leaves the last slot of result at
            // zero; for example, five numbers give two converted points and a trailing 0.
            for (var i = 0; i + 1 < coordinates.Length; i += 2)
            {
                (result[i], result[i + 1]) = webMercator.Transform(coordinates[i], coordinates[i + 1]);
            }
            return result;
        }
    }
}
