/*
 * Declares one operation that processes an array of TomTom roots.
 */
using Braroro.Elvovia.TC.Libs.MapMatching.TomTom;

namespace Braroro.Elvovia.TC.Omnia.TomTomAdapter.Data {
    public interface IMeasurementManager {
        void Process(TomTomRoot[] routes);
    }
}
