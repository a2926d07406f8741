/*
 * Gives a fax and voicemail pending request a typed RequestType, stored in its JSON as a string
 * under requestTypeMapping and converted each way through requestTypeSerializer and
 * requestTypeDeserializer.
 */
using Shared.Utils;

namespace Shared.Api.CachedRequests.FaxVoiceMail
{
    public partial class CachedFaxVoiceMailRequests
    {
        private partial class JsonPendingRequest
        {
            public Optional<RequestType> RequestType
            {
                get
                {
                    return this.Json.GetOptional(requestTypeMapping, v => requestTypeDeserializer.Value.GetOptional(v));
                }
                set
                {
                    this.Json.SetOptionalString(requestTypeMapping, value.Map(v => requestTypeSerializer.Value.GetOptional(v)));
                }
            }
        }
    }
}
