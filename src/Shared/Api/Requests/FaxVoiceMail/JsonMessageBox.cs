/*
 * Wraps one message-box JSON object and exposes its id, type, active and permanent flags and name
 * as Optional properties read and written in place. The type goes through an integer-code table
 * and its inverse.
 */
using System;
using System.Collections.Generic;
using System.Json;
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Api.Requests.FaxVoiceMail
{
    public class JsonMessageBox
    {
        public JsonObject Json { get; }

        public JsonMessageBox(JsonObject value)
        {
            Json = value;
        }

        public Optional<string> Id
        {
            get { return RequestUtils.GetOptionalString(Json, idMapping); }
            set { RequestUtils.SetOptionalString(Json, idMapping, value); }
        }

        public Optional<MessageType> Type
        {
            // Reads the integer under "type" and maps 0 to Voicemail and 1 to Fax; the setter
            // writes the code from typeSerializer.
            get { return RequestUtils.GetOptionalInt(Json, typeMapping).Map(v => typeDeserializer.Value.GetOptional(v)); }
            set { RequestUtils.SetOptionalInt(Json, typeMapping, value.Map(v => typeSerializer.Value.GetOptional(v))); }
        }

        public Optional<bool> Enabled
        {
            get
            {
                // Enabled is stored under "active" as a numeric boolean, and Permanent is stored
                // the same way.
                return RequestUtils.GetOptionalNumericBoolean(Json, enabledMapping);
            }
            set { RequestUtils.SetOptionalNumericBoolean(Json, enabledMapping, value); }
        }

        public Optional<bool> Permanent
        {
            get
            {
                return RequestUtils.GetOptionalNumericBoolean(Json, permanentMapping);
            }
            set { RequestUtils.SetOptionalNumericBoolean(Json, permanentMapping, value); }
        }

        public Optional<string> Name
        {
            get { return RequestUtils.GetOptionalString(Json, nameMapping); }
            set { RequestUtils.SetOptionalString(Json, nameMapping, value); }
        }

        private static readonly string idMapping = "id";

        private static readonly string typeMapping = "type";

        /// <summary>
        /// Box-type codes start at 0, unlike JsonMessage, where Voicemail is 1 and Fax is 2, so
        /// message and box codes for the same type differ.
        /// </summary>
        private static Deferred<Dictionary<int, MessageType>> typeDeserializer = Deferred.Create(() => new Dictionary<int, MessageType>
        {
            { 0, MessageType.Voicemail },
            { 1, MessageType.Fax },
        });

        /// <summary>
        /// Derived by inverting the table above, so both directions stay consistent when a pair is
        /// added.
        /// </summary>
        private static Deferred<Dictionary<MessageType, int>> typeSerializer = new Deferred<Dictionary<MessageType, int>>(() => typeDeserializer.Value.Invert());

        private static readonly string enabledMapping = "active";

        private static readonly string permanentMapping = "permanent";

        private static readonly string nameMapping = "name";
    }
}
