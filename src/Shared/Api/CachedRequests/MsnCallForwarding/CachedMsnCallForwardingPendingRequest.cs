/*
 * Gives an MSN forwarding pending request a typed forwarding Type, kept as a string in its JSON
 * under typeMapping and converted through typeSerializer and typeDeserializer.
 */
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
                get => Json.GetOptional(typeMapping, v => typeDeserializer.Value.GetOptional(v));
                set => Json.SetOptionalString(typeMapping, value.Map(v => typeSerializer.Value.GetOptional(v)));
            }
        }
    }
}
