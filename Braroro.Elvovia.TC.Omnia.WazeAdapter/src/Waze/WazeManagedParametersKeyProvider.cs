/*
 * Supplies the fixed key names Uuid and Origin, building a new list on each read.
 */
using Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.WazeAdapter.Waze
{
    public class WazeManagedParametersKeyProvider : IManagedParametersKeyProvider
    {
       public IEnumerable<string> Keys => new List<string>() { "Uuid", "Origin" };
    }
}
