/*
 * Caches the call-data entries fetched through a session and saves or restores them as JSON on
 * streams. Update builds a session request that replaces the cached list only when the fetch
 * succeeds. Save writes the list under a CallData key, and Load builds a fresh instance and reads
 * that key back. JsonState maps the key between a JsonObject and entry objects.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using System.IO;

using Shared.Api;
using Shared.Api.Requests.CallData;
using Shared.Async;
using Shared.Utils;

namespace Shared.Api.CachedRequests.CallData
{
    public class CachedCallDataRequests
    {
        /// <summary>
        /// Lazy: each enumeration wraps the current list in new CachedCallDataEntry objects.
        /// </summary>
        public IEnumerable<CachedCallDataEntry> CallDataEntries => m_callDataEntries.Select(entry => new CachedCallDataEntry(entry));
        private IEnumerable<JsonCallDataEntry> m_callDataEntries;

        public CachedCallDataRequests() : base()
        {
            m_callDataEntries = Enumerable.Empty<JsonCallDataEntry>();
        }

        public SessionRequest Update(ISession session)
        {
            return SessionRequest.Create(async cancellationToken =>
            {
                // The cast throws InvalidCastException if the awaited response is not of this
                // generic type.
                var result = (SessionResponse<IEnumerable<JsonCallDataEntry>>)await CallDataRequests.RequestDataList(session, null, null).ToAwaitable(cancellationToken);

                if (result.Successful)
                {
                    m_callDataEntries = result.Result;
                    return new SessionResponse(true);
                }

                // On failure the cached list is kept unchanged.
                return default(SessionResponse);
            });
        }

        public void Save(Stream target) => RequestUtils.SaveJson(target, new JsonState(new JsonObject()) { CallData = m_callDataEntries.ToOptional() }.Json);

        public static CachedCallDataRequests Load(Stream source)
        {
            var result = new CachedCallDataRequests();
            // JSON that is not an object leaves maybeJson unset, so an empty cache is returned.
            Optional<JsonObject> maybeJson = RequestUtils.LoadJson(source).Cast<JsonObject>();
            if (maybeJson.IsSet)
            {
                result.m_callDataEntries = new JsonState((JsonObject)maybeJson).CallData.OrDefault(Enumerable.Empty<JsonCallDataEntry>());
            }
            return result;
        }

        private class JsonState
        {
            public JsonObject Json { get; }

            public JsonState(JsonObject value)
            {
                Json = value;
            }

            private static readonly string callDataMapping = nameof(CallData);
            public Optional<IEnumerable<JsonCallDataEntry>> CallData
            {
                // Array elements that are not JSON objects are skipped by OfType.
                get => Json.GetOptional(callDataMapping)
                    .Cast<JsonArray>()
                    .Map(a => a.OfType<JsonObject>().Select(v => new JsonCallDataEntry(v)));
                set => Json.SetOptional(callDataMapping, value.Map(v => new JsonArray(v.Select(e => e.Json))));
            }
        }
    }
}
