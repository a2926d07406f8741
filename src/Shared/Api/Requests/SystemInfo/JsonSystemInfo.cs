/*
 * Wraps the system information JSON object, exposing the PBX name, version, serial, date, MAC
 * address, Svn and Dongle fields as Optional strings that are read and written in place. Type is
 * read-only: its string code is decoded through a table that is built on first use. Codes outside
 * that table are not recognised as any PbxType.
 */
using System;
using System.Collections.Generic;
using System.Json;
using Shared.Utils;
using static Shared.Utils.RequestUtils;

namespace Shared.Api.Requests.SystemInfo
{
    public class JsonSystemInfo
    {
        public JsonObject Json { get; }

        public JsonSystemInfo(JsonObject value)
        {
            Json = value;
        }

        public Optional<string> PbxName
        {
            get => GetOptionalString(Json, pbxNameMapping);
            set => SetOptionalString(Json, pbxNameMapping, value);
        }

        private static readonly string pbxNameMapping = "pbx";

        /// <summary>
        /// "12" maps to COMpact5000, while "0" maps to PbxType.Undefined, which is a value rather
        /// than an empty Optional.
        /// </summary>
        public Optional<PbxType> Type => GetOptionalString(Json, typeMapping).Map(v => typeDeserializer.Value.GetOptional(v));

        private static readonly string typeMapping = "pbxType";

        /// <summary>
        /// The codes are sparse rather than sequential, so a model whose code is not listed here is
        /// not recognised.
        /// </summary>
        private static Deferred<Dictionary<string, PbxType>> typeDeserializer =
                Deferred.Create(() => new Dictionary<string, PbxType> {
                    ["0"] = PbxType.Undefined, /* unknown type */
                    ["10"] = PbxType.COMmander6000,
                    ["11"] = PbxType.COMmander6000RX,
                    ["12"] = PbxType.COMpact5000,
                    ["13"] = PbxType.COMpact5000R,
                    ["20"] = PbxType.COMpact4000,
                    ["33"] = PbxType.COMpact5200,
                    ["34"] = PbxType.COMpact5200R,
                    ["35"] = PbxType.COMpact5500R
                });

        /// <summary>
        /// Reverse table, built on first use by inverting typeDeserializer.
        /// </summary>
        private static Deferred<Dictionary<PbxType, string>> typeSerializer =
                Deferred.Create(() => typeDeserializer.Value.Invert());

        public Optional<string> Version
        {
            get => GetOptionalString(Json, versionMapping);
            set => SetOptionalString(Json, versionMapping, value);
        }

        private static readonly string versionMapping = "version";

        public Optional<string> Serial
        {
            get => GetOptionalString(Json, serialMapping);
            set => SetOptionalString(Json, serialMapping, value);
        }

        private static readonly string serialMapping = "serial";

        /// <summary>
        /// Kept as the raw string from the JSON; nothing here parses it into a date.
        /// </summary>
        public Optional<string> Date
        {
            get => GetOptionalString(Json, dateMapping);
            set => SetOptionalString(Json, dateMapping, value);
        }

        private static readonly string dateMapping = "date";

        /// <summary>
        /// Read as a raw string, without any format check.
        /// </summary>
        public Optional<string> Mac
        {
            get => GetOptionalString(Json, macMapping);
            set => SetOptionalString(Json, macMapping, value);
        }

        private static readonly string macMapping = "macaddr";

        public Optional<string> Svn
        {
            get => GetOptionalString(Json, svnMapping);
            set => SetOptionalString(Json, svnMapping, value);
        }

        private static readonly string svnMapping = "svn";

        public Optional<string> Dongle
        {
            get => GetOptionalString(Json, dongleMapping);
            set => SetOptionalString(Json, dongleMapping, value);
        }

        private static readonly string dongleMapping = "donglesn";
    }
}
