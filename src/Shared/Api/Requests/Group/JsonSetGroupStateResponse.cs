/*
 * Wraps the JSON reply to a group state change, exposing a success flag and the resulting incoming
 * and outgoing states. The states are stored as integers and converted in both directions by two
 * private switch helpers, so reads and writes agree for the three known values 0, 1 and 2.
 */
using System;
using System.Json;

using Shared.Utils;

namespace Shared.Api.Requests.Group
{
    class JsonSetGroupStateResponse
    {
        public JsonObject Json { get; }

        public JsonSetGroupStateResponse(JsonObject value)
        {
            Json = value;
        }

        static readonly String successfulMapping
            = "successful";

        public Optional<bool> Successful
        {
            // successful is read as a JSON boolean, not in the numeric form used for the state
            // fields.
            get => Json.GetOptionalBoolean(successfulMapping);
            set => Json.SetOptionalBoolean(successfulMapping, value);
        }

        static readonly String incommingMapping
            = "kommend";

        public Optional<GroupState> Incomming
        {
            get => Json.GetOptionalInt(incommingMapping)
                .Map(map: ToOptionalGroupState);
            set => Json.SetOptionalInt(incommingMapping, value
                .Map(map: ToOptionalInt));
        }

        static readonly String outgoingMapping
            = "gehend";

        public Optional<GroupState> Outgoing
        {
            get => Json.GetOptionalInt(outgoingMapping)
                .Map(map: ToOptionalGroupState);
            set => Json.SetOptionalInt(outgoingMapping, value
                .Map(map: ToOptionalInt));
        }

        /// <summary>
        /// Codes outside 0 to 2, such as 3 or -1, map to an empty Optional rather than throwing, so
        /// an unexpected code reads as absent.
        /// </summary>
        private Optional<GroupState> ToOptionalGroupState(
            int value)
        {
            switch (value)
            {
                case 0: return GroupState.Disabled;
                case 1: return GroupState.Enabled;
                case 2: return GroupState.FixedEnabled;
                default: return default(Optional<GroupState>);
            }
        }

        /// <summary>
        /// The inverse of ToOptionalGroupState; a GroupState value outside the three cases gives an
        /// empty Optional, which is what SetOptionalInt then receives.
        /// </summary>
        private Optional<int> ToOptionalInt(
            GroupState value)
        {
            switch (value)
            {
                case GroupState.Disabled: return 0;
                case GroupState.Enabled: return 1;
                case GroupState.FixedEnabled: return 2;
                default: return default(Optional<int>);
            }
        }
    }
}
