using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Config
{
    public interface IAdapterConfig
    {
        TimerOptions Timer { get; }
        WazeRestConfig WazeRest { get; }
        string Source { get; }
        string Delegate { get; }
        string CreatorUser { get; }
        string ValidatorUser { get; }
        AlertConfig Alert { get; }
        JamConfig Jam { get; }
        /// <summary>
        /// A feed file read in place of the provider's endpoints, when set.
        /// </summary>
        string WazeFeedContentSimulation { get; }
    }
}
