/*
 * Read-only view over a JsonGroupEntry that exposes its id, name, number and the incoming and
 * outgoing flags as optional values, each passed straight through from the wrapped entry.
 */
using Shared.Utils;
using Shared.Api.Requests.Group;

namespace Shared.Api.CachedRequests.Group
{
    public class CachedGroupEntry
    {
        private readonly JsonGroupEntry m_value;

        public CachedGroupEntry(JsonGroupEntry value)
        {
            m_value = value;
        }
        public Optional<string> Id => m_value.Id;
        public Optional<string> Name => m_value.Name;
        public Optional<string> Number => m_value.Number;
        public Optional<bool> Incomming => m_value.Incomming;
        public Optional<bool> Outgoing => m_value.Outgoing;
    }
}
