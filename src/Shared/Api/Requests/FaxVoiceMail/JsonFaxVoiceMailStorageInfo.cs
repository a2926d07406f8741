/*
 * Wraps the JSON object returned by the storage query and exposes its fields as Optional values
 * keyed by fixed JSON names. Storage type and status are decoded through string-to-enum tables
 * held in Deferred holders. The remaining fields read and write straight through the shared
 * JsonObject, so a setter changes the same object that Json returns. Free-space figures stay
 * strings and are not parsed, while readonly and showSDInfos use the numeric boolean accessors.
 */
using System;
using System.Collections.Generic;
using System.Json;

using Shared.Utils;

namespace Shared.Api.Requests.FaxVoiceMail
{
    public class JsonFaxVoiceMailStorageInfo
    {
        public JsonObject Json { get; }

        public JsonFaxVoiceMailStorageInfo(JsonObject value)
        {
            Json = value;
        }

        static readonly string typeMapping
            = "storage_type";
        static Deferred<Dictionary<String, FaxVoiceMailStorageType>> typeDeserializer
            = Deferred.Create(make: () => new Dictionary<String, FaxVoiceMailStorageType>()
            {
                ["0"] = FaxVoiceMailStorageType.Unknown,
                ["1"] = FaxVoiceMailStorageType.SDCard,
            });
        /// <summary>
        /// Reverse table produced by Invert from typeDeserializer, so its entries follow the codes
        /// listed there; Type and Status themselves only read the deserializers.
        /// </summary>
        static Deferred<Dictionary<FaxVoiceMailStorageType, String>> typeSerializer
            = Deferred.Create(make: () => typeDeserializer.Value.Invert());

        static readonly string statusMapping
            = "sdstatus";
        static Deferred<Dictionary<String, FaxVoiceMailStorageStatus>> statusDeserializer
            = Deferred.Create(make: () => new Dictionary<String, FaxVoiceMailStorageStatus>()
            {
                ["AVAIL"] = FaxVoiceMailStorageStatus.Available,
                ["ERROR"] = FaxVoiceMailStorageStatus.Error,
                ["UNAVAIL"] = FaxVoiceMailStorageStatus.NotFound,
            });
        static Deferred<Dictionary<FaxVoiceMailStorageStatus, String>> statusSerializer
            = Deferred.Create(make: () => statusDeserializer.Value.Invert());

        static readonly string freeSpaceMapping
            = "sdfreeSpace";

        static readonly string freeSpaceMBMapping
            = "sdMBfree";

        static readonly string totalSpaceMBMapping
            = "sdMBtotal";

        static readonly string readonlyMapping
            = "readonly";

        static readonly string nameMapping
            = "sd_name";

        static readonly string revisionMapping
            = "sd_rev";

        static readonly string oemIdMapping
            = "sd_oid";

        static readonly string manufactureIdMapping
            = "sd_mid";

        static readonly string isValidMapping
            = "showSDInfos";


        /// <summary>
        /// Reads storage_type as a string and looks it up with GetOptional rather than the
        /// dictionary indexer, for codes such as "2" that are not in the table. Unlike the plain
        /// string fields, Type has no setter.
        /// </summary>
        public Optional<FaxVoiceMailStorageType> Type => Json.GetOptionalString(typeMapping).Map(v => typeDeserializer.Value.GetOptional(v));

        /// <summary>
        /// Follows the same path as Type, using sdstatus. Note that "UNAVAIL" decodes to NotFound.
        /// </summary>
        public Optional<FaxVoiceMailStorageStatus> Status => Json.GetOptionalString(statusMapping).Map(v => statusDeserializer.Value.GetOptional(v));

        public Optional<string> FreeSpace
        {
            get => Json.GetOptionalString(freeSpaceMapping);
            set => Json.SetOptionalString(freeSpaceMapping, value);
        }

        /// <summary>
        /// sdMBfree and sdfreeSpace are separate keys; FreeSpace and FreeSpaceMB return whatever
        /// strings the JSON holds, without any conversion.
        /// </summary>
        public Optional<string> FreeSpaceMB
        {
            get => Json.GetOptionalString(freeSpaceMBMapping);
            set => Json.SetOptionalString(freeSpaceMBMapping, value);
        }

        public Optional<string> TotalSpaceMB
        {
            get => Json.GetOptionalString(totalSpaceMBMapping);
            set => Json.SetOptionalString(totalSpaceMBMapping, value);
        }

        /// <summary>
        /// readonly is stored as a number, so it goes through the numeric boolean accessors rather
        /// than GetOptionalBoolean.
        /// </summary>
        public Optional<bool> Readonly
        {
            get => Json.GetOptionalNumericBoolean(readonlyMapping);
            set => Json.SetOptionalNumericBoolean(readonlyMapping, value);
        }

        public Optional<string> Name
        {
            get => Json.GetOptionalString(nameMapping);
            set => Json.SetOptionalString(nameMapping, value);
        }

        public Optional<string> Revision
        {
            get => Json.GetOptionalString(revisionMapping);
            set => Json.SetOptionalString(revisionMapping, value);
        }

        public Optional<string> OemId
        {
            get => Json.GetOptionalString(oemIdMapping);
            set => Json.SetOptionalString(oemIdMapping, value);
        }

        public Optional<string> ManufactureId
        {
            get => Json.GetOptionalString(manufactureIdMapping);
            set => Json.SetOptionalString(manufactureIdMapping, value);
        }

        /// <summary>
        /// IsValid reads the showSDInfos flag as a numeric boolean; it does not check any of the
        /// other fields.
        /// </summary>
        public Optional<bool> IsValid
        {
            get => Json.GetOptionalNumericBoolean(isValidMapping);
            set => Json.SetOptionalNumericBoolean(isValidMapping, value);
        }
    }
}
