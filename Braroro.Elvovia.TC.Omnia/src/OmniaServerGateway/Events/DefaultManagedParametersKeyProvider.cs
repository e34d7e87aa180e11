/*
 * Supplies no managed parameter keys: every read of Keys yields an empty sequence.
 */
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.OmniaServerGateway.Events
{
    public class DefaultManagedParametersKeyProvider : IManagedParametersKeyProvider
    {
        public IEnumerable<string> Keys => System.Linq.Enumerable.Empty<string>();
    }
}
