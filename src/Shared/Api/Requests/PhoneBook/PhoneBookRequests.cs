/*
 * Issues the two phone book queries on a session and turns each JSON array reply into a sequence
 * of wrapper objects. A null stream, or a reply that is not a JSON array, yields null instead.
 */
using System.Collections.Generic;
using System.Json;
using System.Linq;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.PhoneBook
{
    internal class PhoneBookRequests
    {
        public static SessionRequest<IEnumerable<JsonPhoneBookEntry>> RequestEntries(
                ISession session,
                string category
             ) =>
                session.RequestAsync($"app_telefonbuch?catId={category}")
                       .Map(
                            stream => (stream != null ? stream.LoadJson().Value : null) is JsonArray json
                               ? json.OfType<JsonObject>().Select(v => new JsonPhoneBookEntry(v))
                               : null);

        public static SessionRequest<IEnumerable<JsonPhoneBookCategory>> RequestCategories(ISession session) =>
            session.RequestAsync("app_address_categories")
                   .Map(
                        s => (s != null ? s.LoadJson().Value : null) is JsonArray json
                           ? json.OfType<JsonObject>().Select(v => new JsonPhoneBookCategory(v))
                           : null);
    }
}
