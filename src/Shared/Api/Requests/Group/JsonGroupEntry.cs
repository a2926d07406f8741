/*
 * Wraps one JSON object from the group list and exposes its grpId, name, nr, kommend and gehend
 * fields as Optional properties that read from and write back to that same JsonObject.
 */
using System;
using System.Json;

using Shared.Utils;

namespace Shared.Api.Requests.Group
{
    public class JsonGroupEntry
    {
        public JsonObject Json { get; }

        public JsonGroupEntry(JsonObject value)
        {
            Json = value;
        }

        static readonly String idMapping
            = "grpId";

        public Optional<String> Id
        {
            get => Json.GetOptionalString(idMapping);
            set => Json.SetOptionalString(idMapping, value);
        }

        static readonly String nameMapping
            = "name";

        public Optional<String> Name
        {
            get => Json.GetOptionalString(nameMapping);
            set => Json.SetOptionalString(nameMapping, value);
        }

        static readonly String numberMapping
            = "nr";

        public Optional<String> Number
        {
            get => Json.GetOptionalString(numberMapping);
            set => Json.SetOptionalString(numberMapping, value);
        }

        static readonly String incommingMapping
            = "kommend";

        /// <summary>
        /// Here kommend and gehend are read as numeric booleans, while JsonSetGroupStateResponse
        /// reads the same keys as integers with three states; keep both classes in mind when
        /// changing either.
        /// </summary>
        public Optional<bool> Incomming
        {
            get => Json.GetOptionalNumericBoolean(incommingMapping);
            set => Json.SetOptionalNumericBoolean(incommingMapping, value);
        }

        static readonly String outgoingMapping
            = "gehend";

        public Optional<bool> Outgoing
        {
            get => Json.GetOptionalNumericBoolean(outgoingMapping);
            set => Json.SetOptionalNumericBoolean(outgoingMapping, value);
        }
    }
}
