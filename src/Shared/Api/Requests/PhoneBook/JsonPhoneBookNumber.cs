/*
 * Views one numbered phone slot of an entry's JsonObject, holding the number and its type under
 * keys suffixed with index + 1. The number is read and written in place. The type is read-only:
 * its stored string is reduced to digits and then looked up in a table that is built on first use.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using Shared.Utils;
using static Shared.Utils.RequestUtils;
using static Shared.Utils.StringUtils;

namespace Shared.Api.Requests.PhoneBook
{
    public class JsonPhoneBookNumber
    {
        private readonly JsonObject m_json;
        private readonly string m_numberMapping;
        private readonly string m_typeMapping;

        public JsonPhoneBookNumber(JsonObject value, int index)
        {
            m_json = value;
            // Index is zero-based but the keys are one-based: index 0 gives "number1" and "type1".
            m_numberMapping = "number" + (index + 1);
            m_typeMapping = "type" + (index + 1);
        }

        public Optional<string> Number
        {
            get => GetOptionalString(m_json, m_numberMapping);
            set => SetOptionalString(m_json, m_numberMapping, value);
        }

        public Optional<PhoneBookNumberType> Type => GetOptionalString(m_json, m_typeMapping).Map(ToType);

        /// <summary>
        /// Non-digit characters are dropped before the lookup, so " 3 " and "3a" both become "3"
        /// and map to Mobile, while "12" matches no entry. A null value stays null through the ?.
        /// operator.
        /// </summary>
        private static Optional<PhoneBookNumberType> ToType(string value) =>
            typeDeserializer.Value.GetOptional(
                    value?.Where(c => (c >= '0') && (c <= '9')).AggregateToString()
                 );

        private static Deferred<Dictionary<string, PhoneBookNumberType>> typeDeserializer =
                Deferred.Create(() => new Dictionary<string, PhoneBookNumberType> {
                    ["0"] = PhoneBookNumberType.Userdefined,
                    ["1"] = PhoneBookNumberType.Business,
                    ["2"] = PhoneBookNumberType.Private,
                    ["3"] = PhoneBookNumberType.Mobile,
                    ["4"] = PhoneBookNumberType.FaxBusiness,
                    ["5"] = PhoneBookNumberType.FaxPrivate
                });

        /// <summary>
        /// Reverse table, built on first use by inverting typeDeserializer.
        /// </summary>
        private static Deferred<Dictionary<PhoneBookNumberType, string>> typeSerializer =
                Deferred.Create(() => typeDeserializer.Value.Invert());
    }
}
