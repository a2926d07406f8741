/*
 * Wraps a JsonSystemConnections and exposes its connection-name dictionary.
 */
using System.Collections.Generic;
using Shared.Api.Requests.SystemInfo;
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Api.CachedRequests.SystemInfo
{
    public class CachedSystemConnections
    {
        public CachedSystemConnections(JsonSystemConnections value)
        {
            m_value = value;
            // Read once here; the property has no setter, so it keeps the dictionary reference
            // taken at construction.
            ConnectionNames = value.ConnectionNames;
        }

        public Dictionary<string, string> ConnectionNames { get; }

        private readonly JsonSystemConnections m_value;
    }
}
