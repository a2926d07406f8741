/*
 * Gives a subscriber pending request two typed fields, RequestType and ForwardingType. Each is
 * kept as a string in the request's JSON under its own mapping key and converted both ways by its
 * own serializer and deserializer, as the fax and MSN pending requests do.
 */
using Shared.Api.Requests.Subscriber;
using Shared.Utils;

namespace Shared.Api.CachedRequests.Subscriber
{
    public partial class CachedSubscriberRequests
    {
        private partial class JsonPendingRequest
        {
            public Optional<RequestType> RequestType
            {
                get => Json.GetOptional(requestTypeMapping, v => requestTypeDeserializer.Value.GetOptional(v));
                set => Json.SetOptionalString(requestTypeMapping, value.Map(v => requestTypeSerializer.Value.GetOptional(v)));
            }

            public Optional<SubscriberCallForwardingType> ForwardingType
            {
                get => Json.GetOptional(forwardingTypeMapping, v => forwardingTypeDeserializer.Value.GetOptional(v));
                set => Json.SetOptionalString(forwardingTypeMapping, value.Map(v => forwardingTypeSerializer.Value.GetOptional(v)));
            }
        }
    }
}
