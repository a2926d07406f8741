/*
 * Builds the fax and voicemail commands sent through an ISession and turns each response stream
 * into a typed result. Every method starts from a fixed command name, adds its arguments as an
 * HTTP query through AppendHttpQuery, calls RequestAsync and then Map on the returned
 * SessionRequest<Stream>. List and storage responses are parsed as JSON and wrapped in
 * JsonMessageBox, JsonMessage or JsonFaxVoiceMailStorageInfo. State changes are reduced to a
 * Boolean by RequestUtils.IsSuccessful, and the download request hands back the stream unmapped.
 * No state is kept between calls, so the methods may be called in any order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Text;

using Shared.Utils;

namespace Shared.Api.Requests.FaxVoiceMail
{
    class FaxVoiceMailRequests
    {
        public static SessionRequest<IEnumerable<JsonMessageBox>>
        RequestMessageBoxes(
            ISession session
        )
        {
            SessionRequest<Stream>  request = session.RequestAsync(
                command: "app_vmf_box_list"
            );

            // A null stream, or a JSON value that is not an array, makes the whole chain yield
            // null rather than an empty sequence. OfType drops array elements that are not
            // objects, and because Select is lazy, the wrappers are only created when the caller
            // enumerates.
            return request.Map(map: stream =>
                (stream?.LoadJson().Value as JsonArray)
                    ?.OfType<JsonObject>()
                    .Select(v => new JsonMessageBox(value: v))
            );
        }

        public static SessionRequest<Boolean> RequestSetMessageBox(
            ISession session,
            String boxId,
            Boolean enabled,
            Boolean permanent
        )
        {
            StringBuilder accumulator = new StringBuilder(value: "app_vmf_box_state");

            SessionRequest<Stream>  request = session.RequestAsync(command: accumulator
                .AppendHttpQuery(parameters: new[]
                {
                    KeyValuePair.Create(key: "boxId",       value: boxId),
                    KeyValuePair.Create(key: "activate",    value: enabled.ToNumericString()),
                    KeyValuePair.Create(key: "permanent",   value: permanent.ToNumericString()),
                }).ToString()
            );

            return request.Map(map: RequestUtils.IsSuccessful);
        }

        public static SessionRequest<IEnumerable<JsonMessage>> RequestMessages(
            ISession session,
            MessageType? type = null,
            Boolean? archived = null
        )
        {
            StringBuilder accumulator = new StringBuilder(value: "app_vmf_msg_list");

            // Only Voicemail maps to "1" and only Fax maps to "2"; a null type or any other
            // MessageType value gives null here. Both filters then pass through NotNull and
            // SelectIfSet before the array reaches AppendHttpQuery. This differs from the
            // fixed-key requests in this class, which pass every pair unconditionally.
            SessionRequest<Stream>  request = session.RequestAsync(command: accumulator
                .AppendHttpQuery(parameters: new[]
                {
                    ((type == MessageType.Voicemail) ? "1" : (type == MessageType.Fax) ? "2" : null).NotNull().Map(map:
                        v => KeyValuePair.Create(key: "boxType", value: v)
                    ),
                    archived.NotNull().Map(map:
                        v => KeyValuePair.Create(key: "archived", value: v.ToNumericString())
                    )
                }.SelectIfSet().ToArray()).ToString()
            );

            return request.Map(map: stream =>
                (stream?.LoadJson().Value as JsonArray)
                    ?.OfType<JsonObject>()
                    .Select(v => new JsonMessage(value: v))
            );
        }

        public static SessionRequest<Boolean> RequestSetMessageNew(
            ISession session,
            String boxId,
            String messageId,
            Boolean isNew
        )
        {
            StringBuilder accumulator = new StringBuilder(value: "app_set_msg_state");

            // Every pair is handed to AppendHttpQuery, even when boxId or messageId is null, since
            // nothing here filters them.
            SessionRequest<Stream>  request = session.RequestAsync(command: accumulator
                .AppendHttpQuery(parameters: new[]
                {
                    KeyValuePair.Create(key: "boxId",       value: boxId),
                    KeyValuePair.Create(key: "msgId",       value: messageId),
                    KeyValuePair.Create(key: "msgStatus",   value: isNew.ToNumericString()),
                }).ToString()
            );

            return request.Map(map: RequestUtils.IsSuccessful);
        }

        /// <summary>
        /// Returns the request for the raw message data without any Map step, so the caller
        /// receives the Stream itself and decides how to read it.
        /// </summary>
        public static SessionRequest<Stream> RequestMessageDownload(
            ISession session,
            String boxId,
            String messageId
        )
        {
            StringBuilder accumulator = new StringBuilder(value: "app_get_msg");

            return session.RequestAsync(command: accumulator
                .AppendHttpQuery(parameters: new[]
                {
                    KeyValuePair.Create(key: "boxId",       value: boxId),
                    KeyValuePair.Create(key: "msgId",       value: messageId),
                }).ToString()
            );
        }

        public static SessionRequest<Boolean> RequestDeleteMessage(
            ISession session,
            String boxId,
            String messageId
        )
        {
            StringBuilder accumulator = new StringBuilder(value: "app_delete_msg");

            SessionRequest<Stream>  request = session.RequestAsync(command: accumulator
                .AppendHttpQuery(parameters: new[]
                {
                    KeyValuePair.Create(key: "boxId",       value: boxId),
                    KeyValuePair.Create(key: "msgId",       value: messageId),
                }).ToString()
            );

            return request.Map(map: RequestUtils.IsSuccessful);
        }

        public static SessionRequest<JsonFaxVoiceMailStorageInfo>
        RequestStorageInfo(
            ISession session)
        {
            SessionRequest<Stream>  request = session.RequestAsync(
                command: "app_vmf_mem_state"
            );

            // Only a top-level JSON object becomes a JsonFaxVoiceMailStorageInfo; a null stream or
            // any other JSON value, such as an array, yields null.
            return request.Map(map: stream =>
                stream?.LoadJson().Value is JsonObject v
                    ? new JsonFaxVoiceMailStorageInfo(value: v)
                    : null
            );
        }
    }
}
