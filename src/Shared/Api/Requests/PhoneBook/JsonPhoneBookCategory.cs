/*
 * Presents one phone book category JSON object as typed properties. Id, Name and Default read and
 * write the object in place. Type is read-only and is decoded from the string code stored under
 * "type" through a lookup table that is built on first use.
 */
using System.Collections.Generic;
using System.Json;
using Shared.Utils;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.PhoneBook
{
    public class JsonPhoneBookCategory
    {
        public JsonObject Json { get; }

        public JsonPhoneBookCategory(JsonObject value)
        {
            Json = value;
        }

        public Optional<string> Id
        {
            get => GetOptionalString(Json, idMapping);
            set => SetOptionalString(Json, idMapping, value);
        }

        private static readonly string idMapping = "id";

        public Optional<string> Name
        {
            get => GetOptionalString(Json, nameMapping);
            set => SetOptionalString(Json, nameMapping, value);
        }

        private static readonly string nameMapping = "name";

        /// <summary>
        /// Stored as a numeric flag rather than a JSON boolean, so it goes through the
        /// numeric-boolean helpers in both directions.
        /// </summary>
        public Optional<bool> Default
        {
            get => GetOptionalNumericBoolean(Json, defaultMapping);
            set => SetOptionalNumericBoolean(Json, defaultMapping, value);
        }

        private static readonly string defaultMapping = "default";

        /// <summary>
        /// The raw string must match a table key exactly: "3" gives PhoneBook, while a code not in
        /// the table is not recognised as any type.
        /// </summary>
        public Optional<PhoneBookCategoryType> Type => GetOptionalString(Json, typeMapping).Map(v => typeDeserializer.Value.GetOptional(v));

        private static readonly string typeMapping = "type";

        /// <summary>
        /// Built when Value is first read; the keys are the string codes the JSON carries under
        /// "type".
        /// </summary>
        private static Deferred<Dictionary<string, PhoneBookCategoryType>> typeDeserializer =
                Deferred.Create(() => new Dictionary<string, PhoneBookCategoryType> {
                    ["0"] = PhoneBookCategoryType.Standard,
                    ["1"] = PhoneBookCategoryType.HandsetS,
                    ["2"] = PhoneBookCategoryType.HandsetL,
                    ["3"] = PhoneBookCategoryType.PhoneBook
                });

        /// <summary>
        /// Reverse table, built on first use by inverting typeDeserializer, so it stays consistent
        /// with the forward mapping when codes are added there.
        /// </summary>
        private static Deferred<Dictionary<PhoneBookCategoryType, string>> typeSerializer =
                Deferred.Create(() => typeDeserializer.Value.Invert());
    }
}
