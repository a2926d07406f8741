using Shared.Api.Requests.MsnCallForwarding;
using Shared.Utils;

namespace Shared.Api.CachedRequests.MsnCallForwarding
{
    public partial class CachedMsnCallForwardingRequests
    {
        private partial class JsonPendingRequest
        {
            public Optional<MsnCallForwardingType> Type
            {
                get => Json.GetOptional(m_typeMapping, v => typeDeserializer.Value.GetOptional(v));
                set => Json.SetOptionalString(m_typeMapping, value.Map(v => typeSerializer.Value.GetOptional(v)));
            }
        }
    }
}
