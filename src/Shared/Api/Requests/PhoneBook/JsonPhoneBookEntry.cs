/*
 * Wraps one phone book entry JSON object, exposing its id, name parts, company and display name as
 * Optional properties. It also exposes four number slots. The slot views share the same
 * JsonObject, so every getter and setter here and in Numbers reads or edits that one object in
 * place, and Json reflects all changes.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using Shared.Utils;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.PhoneBook
{
    public class JsonPhoneBookEntry
    {
        public JsonObject Json { get; }

        public JsonPhoneBookEntry(JsonObject value)
        {
            Json = value;

            // Range(0, 4) yields indices 0 to 3, which JsonPhoneBookNumber turns into keys
            // "number1"/"type1" through "number4"/"type4". ToList builds the four wrappers once,
            // so the same instances are returned on each access.
            Numbers =
                Enumerable.Range(0, 4)
                          .Select(i => new JsonPhoneBookNumber(value, i))
                          .ToList();
        }

        /// <summary>
        /// Always four entries, even when the JSON lacks some of the numbered keys.
        /// </summary>
        public IReadOnlyList<JsonPhoneBookNumber> Numbers { get; }

        public Optional<string> Id
        {
            get => GetOptionalString(Json, idMapping);
            set => SetOptionalString(Json, idMapping, value);
        }

        private static readonly string idMapping = "id";

        public Optional<string> Surname
        {
            get => GetOptionalString(Json, surnameMapping);
            set => SetOptionalString(Json, surnameMapping, value);
        }

        private static readonly string surnameMapping = "surname";

        public Optional<string> GivenName
        {
            get => GetOptionalString(Json, givennameMapping);
            set => SetOptionalString(Json, givennameMapping, value);
        }

        private static readonly string givennameMapping = "givenname";

        public Optional<string> Company
        {
            get => GetOptionalString(Json, companyMapping);
            set => SetOptionalString(Json, companyMapping, value);
        }

        private static readonly string companyMapping = "company";

        /// <summary>
        /// A separate key of its own, not computed from Surname, GivenName or Company.
        /// </summary>
        public Optional<string> DisplayName
        {
            get => GetOptionalString(Json, displaynameMapping);
            set => SetOptionalString(Json, displaynameMapping, value);
        }

        private static readonly string displaynameMapping = "displayname";
    }
}
