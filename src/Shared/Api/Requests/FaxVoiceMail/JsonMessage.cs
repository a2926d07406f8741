/*
 * Wraps one fax or voicemail message object and exposes its fields as Optional properties that
 * read and write the wrapped JSON in place. Plain strings pass straight through RequestUtils, and
 * flags use the numeric boolean helpers. The message type and the fax job state each go through
 * integer codes and a pair of lookup tables, where the serializer table is the inverse of the
 * deserializer table. Date converts between Unix-epoch seconds and DateTime, and Direction turns a
 * numeric flag into MessageDirection.
 */
using System;
using System.Collections.Generic;
using System.Json;
using Shared.Utils;
using Xamarin.Forms;

namespace Shared.Api.Requests.FaxVoiceMail
{
    public class JsonMessage
    {
        /// <summary>
        /// Held by reference, so every setter modifies the JsonObject passed to the constructor.
        /// </summary>
        public JsonObject Json { get; }

        public JsonMessage(JsonObject value)
        {
            Json = value;
        }

        public Optional<string> Id
        {
            get { return RequestUtils.GetOptionalString(Json, idMapping); }
            set { RequestUtils.SetOptionalString(Json, idMapping, value); }
        }

        public Optional<string> BoxId
        {
            get { return RequestUtils.GetOptionalString(Json, boxIdMapping); }
            set { RequestUtils.SetOptionalString(Json, boxIdMapping, value); }
        }

        public Optional<MessageType> Type
        {
            // Reads the integer under "msgtype" and looks it up in typeDeserializer, so 1 gives
            // Voicemail and 2 gives Fax; the setter looks the enum up in typeSerializer and writes
            // its code.
            get { return RequestUtils.GetOptionalInt(Json, typeMapping).Map(v => typeDeserializer.Value.GetOptional(v)); }
            set { RequestUtils.SetOptionalInt(Json, typeMapping, value.Map(v => typeSerializer.Value.GetOptional(v))); }
        }

        public Optional<string> CallerName
        {
            get { return RequestUtils.GetOptionalString(Json, callerNameMapping); }
            set { RequestUtils.SetOptionalString(Json, callerNameMapping, value); }
        }

        public Optional<string> CallerNumber
        {
            get { return RequestUtils.GetOptionalString(Json, callerNumberMapping); }
            set { RequestUtils.SetOptionalString(Json, callerNumberMapping, value); }
        }

        public Optional<string> BoxNumber
        {
            get { return RequestUtils.GetOptionalString(Json, boxNumberMapping); }
            set { RequestUtils.SetOptionalString(Json, boxNumberMapping, value); }
        }

        public Optional<string> AmtName
        {
            get { return RequestUtils.GetOptionalString(Json, amtNameMapping); }
            set { RequestUtils.SetOptionalString(Json, amtNameMapping, value); }
        }

        public Optional<string> DateString
        {
            get { return RequestUtils.GetOptionalString(Json, dateStringMapping); }
            set { RequestUtils.SetOptionalString(Json, dateStringMapping, value); }
        }

        public Optional<string> TimeString
        {
            get { return RequestUtils.GetOptionalString(Json, timeStringMapping); }
            set { RequestUtils.SetOptionalString(Json, timeStringMapping, value); }
        }

        public Optional<string> Length
        {
            get { return RequestUtils.GetOptionalString(Json, lengthMapping); }
            set { RequestUtils.SetOptionalString(Json, lengthMapping, value); }
        }

        public Optional<string> FaxResult
        {
            get { return RequestUtils.GetOptionalString(Json, faxResultMapping); }
            set { RequestUtils.SetOptionalString(Json, faxResultMapping, value); }
        }

        public Optional<FaxState> FaxSendResult
        {
            // Uses the same two-table scheme as Type: code 3 reads as Failed and 4 as Successful,
            // and writing Sending stores 2.
            get { return RequestUtils.GetOptionalInt(Json, faxSendResultMapping).Map(v => faxStateDeserializer.Value.GetOptional(v)); }
            set { RequestUtils.SetOptionalInt(Json, faxSendResultMapping, value.Map(v => faxStateSerializer.Value.GetOptional(v))); }
        }

        public Optional<string> FaxTransmittedPages
        {
            get { return RequestUtils.GetOptionalString(Json, faxTransmittedPagesMapping); }
            set { RequestUtils.SetOptionalString(Json, faxTransmittedPagesMapping, value); }
        }

        public Optional<bool> Archived
        {
            get
            {
                // Numeric boolean form, read by GetOptionalNumericBoolean; Deleted, IsNew and
                // Direction use the same helpers.
                return RequestUtils.GetOptionalNumericBoolean(Json, archivedMapping);
            }
            set { RequestUtils.SetOptionalNumericBoolean(Json, archivedMapping, value); }
        }

        public Optional<DateTime> Date
        {
            // The stored value is whole seconds after the Unix epoch, so 86400 reads as exactly
            // one day after it; the resulting DateTime has unspecified kind and no time-zone shift
            // is applied.
            get { return RequestUtils.GetOptionalLong(Json, dateMapping).Map(v => new DateTime(1970, 1, 1).AddSeconds(v)); }
            // Subtracting the epoch and casting to long drops fractional seconds, so a time 90.7
            // seconds after the epoch is stored as 90; the DateTime's kind is ignored.
            set { RequestUtils.SetOptionalLong(Json, dateMapping, value.Map(v => (long)(v - new DateTime(1970, 1, 1)).TotalSeconds)); }
        }

        public Optional<MessageDirection> Direction
        {
            // A true flag reads as Outgoing and false as Incoming.
            get { return RequestUtils.GetOptionalNumericBoolean(Json, directionMapping).Map(v => v ? MessageDirection.Outgoing : MessageDirection.Incoming); }
            // Outgoing writes true and Incoming writes false; any other enum value maps to an
            // empty Optional<bool>.
            set { RequestUtils.SetOptionalNumericBoolean(Json, directionMapping, value.Map(v => (Optional<bool>)(v == MessageDirection.Outgoing ? true : (v == MessageDirection.Incoming ? false : (Optional<bool>)default)))); }
        }

        public Optional<bool> Deleted
        {
            get { return RequestUtils.GetOptionalNumericBoolean(Json, deletedMapping); }
            set { RequestUtils.SetOptionalNumericBoolean(Json, deletedMapping, value); }
        }

        public Optional<string> ByteSize
        {
            get { return RequestUtils.GetOptionalString(Json, byteSizeMapping); }
            set { RequestUtils.SetOptionalString(Json, byteSizeMapping, value); }
        }

        public Optional<bool> IsNew
        {
            get
            {
                return RequestUtils.GetOptionalNumericBoolean(Json, isNewMapping);
            }
            set { RequestUtils.SetOptionalNumericBoolean(Json, isNewMapping, value); }
        }

        /// <summary>
        /// JSON keys of the message object; each property reads and writes exactly the key named
        /// here.
        /// </summary>
        private static readonly string idMapping = "id";

        private static readonly string boxIdMapping = "boxid";

        private static readonly string typeMapping = "msgtype";

        /// <summary>
        /// Message-type codes for messages: 1 is Voicemail and 2 is Fax. JsonMessageBox uses 0 and
        /// 1 for the same types, so the tables are kept separate.
        /// </summary>
        private static Deferred<Dictionary<int, MessageType>> typeDeserializer = Deferred.Create(() => new Dictionary<int, MessageType>
        {
            { 1, MessageType.Voicemail },
            { 2, MessageType.Fax },
        });

        /// <summary>
        /// Built from the deserializer table, so adding a pair there also defines the reverse
        /// lookup; this works because each type appears only once.
        /// </summary>
        private static Deferred<Dictionary<MessageType, int>> typeSerializer = new Deferred<Dictionary<MessageType, int>>(() => typeDeserializer.Value.Invert());

        private static readonly string callerNameMapping = "extname";

        private static readonly string callerNumberMapping = "extrufnr";

        private static readonly string boxNumberMapping = "intrufnr";

        private static readonly string amtNameMapping = "amtname";

        private static readonly string dateStringMapping = "msgdate";

        private static readonly string timeStringMapping = "msgtime";

        private static readonly string lengthMapping = "msglengh";

        private static readonly string faxResultMapping = "msgFaxResult";

        private static readonly string faxSendResultMapping = "msgFaxJobState";

        /// <summary>
        /// Codes 0 to 4 for the five FaxState values used by FaxSendResult.
        /// </summary>
        private static readonly Deferred<Dictionary<int, FaxState>> faxStateDeserializer = Deferred.Create(() => new Dictionary<int, FaxState>
        {
            { 0, FaxState.Initializing },
            { 1, FaxState.Waiting },
            { 2, FaxState.Sending },
            { 3, FaxState.Failed },
            { 4, FaxState.Successful },
        });

        /// <summary>
        /// Inverse of faxStateDeserializer, used by the FaxSendResult setter.
        /// </summary>
        private static readonly Deferred<Dictionary<FaxState, int>> faxStateSerializer = Deferred.Create(() => faxStateDeserializer.Value.Invert());

        private static readonly string faxTransmittedPagesMapping = "msgFaxSendPages";

        private static readonly string archivedMapping = "msgarchived";

        private static readonly string dateMapping = "msgdatelong";

        private static readonly string directionMapping = "msgisoutgoing";

        private static readonly string deletedMapping = "msgdeleted";

        private static readonly string byteSizeMapping = "msgfilelen";

        private static readonly string isNewMapping = "isnewmsg";
    }
}
