/*
 * Declares one operation that returns an array of TomTom roots.
 */
using Braroro.Elvovia.TC.Libs.MapMatching.TomTom;

namespace Braroro.Elvovia.TC.Omnia.TomTomAdapter.TomTom {
    public interface ITomTomAgent {
        TomTomRoot[] GetRoutes();
    }
}
