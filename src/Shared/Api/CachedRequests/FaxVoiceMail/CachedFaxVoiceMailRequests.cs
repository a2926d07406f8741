/*
 * Keeps a local cache of fax and voicemail storage info, message boxes and messages, along with a
 * queue of pending changes to send to the server. The Request* methods change the cached objects
 * right away and queue one request per change. Update sends the storage-info request, then the
 * queued requests in a fixed order by type, then fetches boxes and messages again. It hides
 * messages that were removed locally and makes the message directory on disk match the cached
 * boxes. Save and Load write and read this whole state as JSON through the nested JsonState view.
 */
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Threading.Tasks;
using Shared.Api.Requests.FaxVoiceMail;
using Shared.Utils;

namespace Shared.Api.CachedRequests.FaxVoiceMail
{
    public partial class CachedFaxVoiceMailRequests
    {
        // serializable state
        private JsonFaxVoiceMailStorageInfo m_storageInfo;
        /// <summary>
        /// Replaced only in Update, and only after both the boxes and the messages fetch succeed,
        /// so the boxes never get ahead of m_messages.
        /// </summary>
        private IEnumerable<JsonMessageBox> m_messageBoxes;
        /// <summary>
        /// The same list instance is passed into every CachedMessageBoxEntry, and Update clears and
        /// refills it in place rather than swapping it.
        /// </summary>
        private readonly List<JsonMessage> m_messages;
        /// <summary>
        /// Keys of messages removed in this cache. Update hides them from server results for as
        /// long as the server keeps returning them.
        /// </summary>
        private readonly HashSet<MessageId> m_localyRemovedMessages = new HashSet<MessageId>();
        /// <summary>
        /// Holds at most one request per type and key, because each Request* method removes any
        /// earlier match before it adds its own.
        /// </summary>
        private readonly List<JsonPendingRequest> m_pendingRequests = new List<JsonPendingRequest>();
        /// <summary>
        /// When Path is empty or whitespace, Update skips the disk sync and Save leaves
        /// MessageDirectory unset.
        /// </summary>
        private RelativePath m_messageDirectoryPath;

        /// <summary>
        /// Builds a new wrapper on every read over the current storage info object.
        /// </summary>
        public CachedFaxVoiceMailStorageInfo Info => new CachedFaxVoiceMailStorageInfo(m_storageInfo);

        public IEnumerable<CachedMessageBoxEntry> MessageBoxes
        {
            get
            {
                // Evaluated lazily, so each enumeration builds new entries from whatever
                // m_messageBoxes holds at that moment.
                return m_messageBoxes.Select(v => new CachedMessageBoxEntry(v, m_messages, m_messageDirectoryPath.Path));
            }
        }

        public void RequestSetMessageBox(string boxId, bool enabled, bool permanent)
        {
            // An unknown box id returns before anything is queued, so no request is ever sent for
            // a box missing from the cache.
            var boxes = m_messageBoxes.Where(v => v.Id == boxId).ToArray();
            if (boxes.Length == 0)
                return;
            foreach (var box in boxes)
            {
                box.Enabled = enabled;
                box.Permanent = permanent;
            }
            // Drops an earlier SetBox for the same box so only the latest values get sent; calling
            // with enabled true and then false leaves one request with Enabled false.
            m_pendingRequests.RemoveAll(request => request.RequestType == RequestType.SetBox && request.BoxId == boxId);
            m_pendingRequests.Add(new JsonPendingRequest(new JsonObject())
            {
                RequestType = RequestType.SetBox,
                BoxId = boxId,
                Enabled = enabled,
                Permanent = permanent
            });
        }

        public void RequestSetMessageNew(string boxId, string messageId, bool isNew)
        {
            // The cached message is updated first, so readers see the new flag before the server
            // confirms it.
            var messages = m_messages.Where(v => v.BoxId == boxId && v.Id == messageId).ToArray();
            if (messages.Length == 0)
                return;
            foreach (var message in messages)
            {
                message.IsNew = isNew;
            }
            // Keeps only the newest SetMessage per box and message pair; toggling isNew twice
            // queues one request with the final value.
            m_pendingRequests.RemoveAll(request =>
                request.RequestType == RequestType.SetMessage &&
                request.BoxId == boxId &&
                request.MessageId == messageId);
            m_pendingRequests.Add(new JsonPendingRequest(new JsonObject())
            {
                RequestType = RequestType.SetMessage,
                BoxId = boxId,
                MessageId = messageId,
                IsNew = isNew
            });
        }

        /// <summary>
        /// The message must be in the cache; if RemoveAll finds nothing, nothing is queued or
        /// marked. With onlyLocal, no server delete is queued, but the mark still hides the message
        /// on later refreshes.
        /// </summary>
        public void RequestDeleteMessage(string boxId, string messageId, bool onlyLocal = false)
        {
            if (m_messages.RemoveAll(v => v.BoxId == boxId && v.Id == messageId) > 0)
            {
                if (!onlyLocal)
                {
                    m_pendingRequests.RemoveAll(request =>
                        request.RequestType == RequestType.DeleteMessage &&
                        request.BoxId == boxId &&
                        request.MessageId == messageId);
                    m_pendingRequests.Add(new JsonPendingRequest(new JsonObject())
                    {
                        RequestType = RequestType.DeleteMessage,
                        BoxId = boxId,
                        MessageId = messageId
                    });
                }
                // Without this mark, the next Update would bring the message back from the server
                // until its delete has gone through.
                m_localyRemovedMessages.Add(new MessageId() { Id = messageId, BoxId = boxId });
            }
        }

        /// <summary>
        /// Sends every pending request of one type through the update delegate and removes each one
        /// once it succeeds. It returns false at the first failure, which leaves that request and
        /// all later ones queued for the next Update.
        /// </summary>
        private async Task<bool> UpdateRequestsAsync(ISession session, RequestType type,
            System.Func<ISession, JsonPendingRequest, SessionRequest<bool>> update)
        {
            int iRequest = 0;
            // The index is not advanced after a removal, because the next element shifts down into
            // the same slot.
            while (iRequest < m_pendingRequests.Count)
            {
                var request = m_pendingRequests[iRequest];
                if (request.RequestType == type)
                {
                    if (!(await update(session, request)).Successful)
                        return false;
                    m_pendingRequests.Remove(request);
                }
                else
                    ++iRequest;
            }
            return true;
        }

        public SessionRequest Update(ISession session)
        {
            return SessionRequest.Create(
                async cancellationToken =>
                {
                    bool successful = true;
                    {
                        // A successful response with a null result stores an empty info object
                        // instead of null.
                        var response = (await FaxVoiceMailRequests.RequestStorageInfo(session).ToAwaitable(cancellationToken)).Value;
                        if (successful = response.Successful)
                            m_storageInfo = response.Result
                                ?? new JsonFaxVoiceMailStorageInfo(new JsonObject());
                    }
                    // Queued changes are sent in the order SetMessage, DeleteMessage, SetBox.
                    // Because of the short-circuit &&, no later type is attempted after a failure.
                    successful = successful && await UpdateRequestsAsync(
                        session, RequestType.SetMessage, (s, r) =>
                        FaxVoiceMailRequests.RequestSetMessageNew(s, (string)r.BoxId, (string)r.MessageId, (bool)r.IsNew));
                    successful = successful && await UpdateRequestsAsync(
                        session, RequestType.DeleteMessage, (s, r) =>
                        FaxVoiceMailRequests.RequestDeleteMessage(s, (string)r.BoxId, (string)r.MessageId));
                    successful = successful && await UpdateRequestsAsync(
                        session, RequestType.SetBox, (s, r) =>
                        FaxVoiceMailRequests.RequestSetMessageBox(s, (string)r.BoxId, (bool)r.Enabled, (bool)r.Permanent));

                    // Held in a local so a failed messages fetch leaves the previous boxes and
                    // messages in place together.
                    IEnumerable<JsonMessageBox> messageBoxes = null;
                    if (successful)
                    {
                        var response = (await FaxVoiceMailRequests.RequestMessageBoxes(session).ToAwaitable(cancellationToken)).Value;
                        if (successful &= response.Successful)
                            messageBoxes = response.Result
                                ?? Enumerable.Empty<JsonMessageBox>();
                    }
                    if (successful)
                    {
                        var response = (await FaxVoiceMailRequests.RequestMessages(session).ToAwaitable(cancellationToken)).Value;
                        if (successful &= response.Successful)
                        {
                            // Boxes and messages are committed together here, so both come from
                            // the same round of fetches.
                            m_messageBoxes = messageBoxes;
                            m_messages.Clear();
                            m_messages.AddRange((response.Result
                                ?? Enumerable.Empty<JsonMessage>())
                                .Where(v => v.Deleted != true));
                            // Removed-marks the server no longer reports are pruned so the set
                            // cannot grow without end. A mark for message A in box 1 stays while
                            // the server still lists it and is dropped once it is gone.
                            var messageIds = new HashSet<MessageId>(m_messages.Select(v => new MessageId(v)));
                            m_localyRemovedMessages.RemoveWhere(v => !messageIds.Contains(v));
                            // Hides messages whose server delete is still pending or that were
                            // removed with onlyLocal.
                            m_messages.RemoveAll(v => m_localyRemovedMessages.Contains(new MessageId(v)));
                        }
                    }

                    // delete unused folders
                    // and download unexisted files
                    if (successful && !string.IsNullOrWhiteSpace(m_messageDirectoryPath.Path) &&
                        FileUtils.TryCreateFolder(m_messageDirectoryPath.Path) != null)
                    {
                        // Starts with every entry under the root directory. Each box folder that
                        // is found is taken out of the set, and whatever is left is deleted
                        // recursively at the end. Entries are matched to DirectoryPath by exact
                        // string.
                        var unusedBoxFolders = new HashSet<string>(
                            Directory.GetFileSystemEntries(m_messageDirectoryPath.Path));
                        // Boxes without a directory path, or whose folder cannot be created, are
                        // skipped, and their folders stay in the unused set.
                        foreach (var messageBox in MessageBoxes.Where(v => v.DirectoryPath != null &&
                            FileUtils.TryCreateFolder(v.DirectoryPath) != null))
                        {
                            unusedBoxFolders.Remove(messageBox.DirectoryPath);
                            // Same approach inside a box: files on disk start out as unused and
                            // are crossed off as messages claim them.
                            var unusedFiles = new HashSet<string>(
                                Directory.GetFileSystemEntries(messageBox.DirectoryPath));
                            // The Where has a side effect. Remove returns true when the file
                            // already exists, which keeps that file and skips its download. Only
                            // messages whose file is missing reach the loop body.
                            foreach (var message in messageBox.Messages.Where(v =>
                                v.FilePath != null && !unusedFiles.Remove(v.FilePath)))
                            {
                                var response = await FaxVoiceMailRequests.RequestMessageDownload(
                                    session, (string)message.BoxId, (string)message.Id);
                                // A failed download marks the whole Update as unsuccessful, but
                                // the loop keeps going for the other messages.
                                successful &= response.Successful;
                                if (response.Successful)
                                    if (response.Result != null) FileUtils.TryOverride(message.FilePath, target =>
                                    {
                                        // The downloaded stream is disposed once it has been
                                        // copied to the target file.
                                        using (response.Result)
                                            response.Result.CopyTo(target);
                                    });
                            }
                            // Files in the box folder that belong to no cached message are
                            // deleted.
                            foreach (var file in unusedFiles)
                                FileUtils.TryDelete(Path.Combine(messageBox.DirectoryPath, file));
                        }
                        foreach (var folder in unusedBoxFolders)
                            FileUtils.TryDeleteRecursive(Path.Combine(m_messageDirectoryPath.Path, folder));
                    }
                    
                    // The result reports failure if any step failed, even though state from
                    // earlier steps may already have been committed.
                    return new SessionResponse(successful);
                });
        }

        /// <summary>
        /// Starts with empty storage info, no boxes and no messages. Load builds on this and
        /// overwrites whatever the JSON provides.
        /// </summary>
        public CachedFaxVoiceMailRequests(RelativePath messageDirectoryPath)
        {
            m_storageInfo = new JsonFaxVoiceMailStorageInfo(new JsonObject());
            m_messageBoxes = Enumerable.Empty<JsonMessageBox>();
            m_messages = new List<JsonMessage>();
            m_messageDirectoryPath = messageDirectoryPath;
        }

        /// <summary>
        /// Writes the full cache, including queued requests and removed-marks, so work still
        /// pending survives a restart.
        /// </summary>
        public void Save(Stream target)
        {
            var state = new JsonState(new JsonObject())
            {
                StorageInfo = m_storageInfo,
                MessageBoxes = m_messageBoxes.NotEmpty(),
                Messages = Optional.NotEmpty<IEnumerable<JsonMessage>>(m_messages),
                MessageDirectory = string.IsNullOrWhiteSpace(m_messageDirectoryPath.Path) ? default(
                    Optional<string>) : m_messageDirectoryPath.Subpath,
                PendingRequests = Optional.NotEmpty<IEnumerable<JsonPendingRequest>>(m_pendingRequests),
                LocalyRemovedMessages = new Optional<IEnumerable<MessageId>>(m_localyRemovedMessages)
            };
            RequestUtils.SaveJson(target, state.Json);
        }

        /// <summary>
        /// If the source does not hold a JSON object, state is null and the constructor's empty
        /// cache is returned with a default RelativePath.
        /// </summary>
        public static CachedFaxVoiceMailRequests Load(Stream source, string workingDirectory)
        {
            var result = new CachedFaxVoiceMailRequests(default(RelativePath));
            {
                var state = (JsonState)RequestUtils.LoadJson(source).Cast<JsonObject>().Map(v => new JsonState(v));
                if (state != null)
                {
                    result.m_storageInfo = (JsonFaxVoiceMailStorageInfo)state.StorageInfo;
                    result.m_messageBoxes = state.MessageBoxes.OrDefault(Enumerable.Empty<JsonMessageBox>());
                    result.m_messages.AddRange(state.Messages.OrDefault(Enumerable.Empty<JsonMessage>()));
                    // Joins the stored subpath with the workingDirectory passed by the caller, so
                    // the cache can be loaded from a different base folder.
                    result.m_messageDirectoryPath = new RelativePath(workingDirectory, (string)state.MessageDirectory);
                    result.m_pendingRequests.AddRange(state.PendingRequests.OrDefault(Enumerable.Empty<JsonPendingRequest>()));
                    foreach (var messageId in state.LocalyRemovedMessages
                        .OrDefault(Enumerable.Empty<MessageId>()))
                            result.m_localyRemovedMessages.Add(messageId);
                }
            }
            return result;
        }

        /// <summary>
        /// A typed view over a JsonObject. Getters wrap the stored JSON on read and setters write
        /// it back under fixed keys, so Json always holds the current state.
        /// </summary>
        private class JsonState
        {
            public JsonObject Json { get; }

            public JsonState(JsonObject value)
            {
                this.Json = value;
            }

            private static readonly string storageInfoMapping = "StorageInfo";

            public Optional<JsonFaxVoiceMailStorageInfo> StorageInfo
            {
                get
                {
                    return this.Json.GetOptional(storageInfoMapping)
                        .Cast<JsonObject>().Map(v => new JsonFaxVoiceMailStorageInfo(v));
                }
                set
                {
                    this.Json.SetOptional(storageInfoMapping, value.Map(v => v.Json));
                }
            }

            private static readonly string messageBoxesMapping = "MessageBoxes";

            public Optional<IEnumerable<JsonMessageBox>> MessageBoxes
            {
                get
                {
                    // Array elements that are not JSON objects are skipped by OfType rather than
                    // causing an error.
                    return this.Json.GetOptional(messageBoxesMapping)
                        .Cast<JsonArray>().Map(a => a.OfType<JsonObject>().Select(v => new JsonMessageBox(v)));
                }
                set
                {
                    this.Json.SetOptional(messageBoxesMapping, value.Map(v => new JsonArray(
                        v.Select(e => e.Json))));
                }
            }

            private static readonly string messagesMapping = "Messages";

            public Optional<IEnumerable<JsonMessage>> Messages
            {
                get
                {
                    return this.Json.GetOptional(messagesMapping)
                        .Cast<JsonArray>().Map(a => a.OfType<JsonObject>().Select(v => new JsonMessage(v)));
                }
                set
                {
                    this.Json.SetOptional(messagesMapping, value.Map(v => new JsonArray(
                        v.Select(e => e.Json))));
                }
            }

            private static readonly string localyRemovedMessagesMapping = "LocalyRemovedMessages";

            public Optional<IEnumerable<MessageId>> LocalyRemovedMessages
            {
                get
                {
                    // Entries that FromJson rejects, meaning anything that is not an array with at
                    // least two items, are dropped from the result.
                    return this.Json.GetOptional(localyRemovedMessagesMapping)
                        .Cast<JsonArray>()
                        .Map(a => a.Select(MessageId.FromJson).Where(v => v.IsSet).Select(v => v.Value));
                }
                set
                {
                    this.Json.SetOptional(localyRemovedMessagesMapping, value.Map(
                        v => new JsonArray(v.Select(e => e.ToJson()))));
                }
            }

            private static readonly string messageDirectoryMapping = "MessageDirectory";

            public Optional<string> MessageDirectory
            {
                get
                {
                    return this.Json.GetOptionalString(messageDirectoryMapping);
                }
                set
                {
                    this.Json.SetOptionalString(messageDirectoryMapping, value);
                }
            }

            private static readonly string pendingRequestsMapping = "PendingRequests";

            public Optional<IEnumerable<JsonPendingRequest>> PendingRequests
            {
                get
                {
                    return this.Json.GetOptional(pendingRequestsMapping)
                        .Cast<JsonArray>().Map(a => a.OfType<JsonObject>().Select(v => new JsonPendingRequest(v)));
                }
                set
                {
                    this.Json.SetOptional(pendingRequestsMapping, value.Map(v => new JsonArray(
                        v.Select(e => e.Json))));
                }
            }
        }

        /// <summary>
        /// Update sends the queued requests grouped by these values in its own fixed order, not in
        /// the order they were queued.
        /// </summary>
        private enum RequestType
        {
            SetBox,
            SetMessage,
            DeleteMessage
        }

        private partial class JsonPendingRequest
        {
            public JsonObject Json { get; }

            public JsonPendingRequest(JsonObject value)
            {
                this.Json = value;
            }

            /// <summary>
            /// Maps the string names used in JSON to enum values. It is built lazily on first use.
            /// </summary>
            private static Deferred<Dictionary<string, RequestType>> requestTypeDeserializer
                = Deferred.Create(() => new Dictionary<string, RequestType>()
                {
                    {"SetBox", CachedFaxVoiceMailRequests.RequestType.SetBox},
                    {"SetMessage", CachedFaxVoiceMailRequests.RequestType.SetMessage},
                    {"DeleteMessage", CachedFaxVoiceMailRequests.RequestType.DeleteMessage}
                });

            /// <summary>
            /// Built from the deserializer by inverting it, so the two tables cannot drift apart.
            /// </summary>
            private static Deferred<Dictionary<RequestType, string>> requestTypeSerializer
                = Deferred.Create(() => requestTypeDeserializer.Value.Invert());

            private static readonly string boxIdMapping = "BoxId";

            public Optional<string> BoxId
            {
                get
                {
                    return this.Json.GetOptionalString(boxIdMapping);
                }
                set
                {
                    this.Json.SetOptionalString(boxIdMapping, value);
                }
            }

            private static readonly string messageIdMapping = "MessageId";

            public Optional<string> MessageId
            {
                get
                {
                    return this.Json.GetOptionalString(messageIdMapping);
                }
                set
                {
                    this.Json.SetOptionalString(messageIdMapping, value);
                }
            }

            private static readonly string enabledMapping = "Enabled";

            public Optional<bool> Enabled
            {
                get
                {
                    return this.Json.GetOptionalBoolean(enabledMapping);
                }
                set
                {
                    this.Json.SetOptionalBoolean(enabledMapping, value);
                }
            }

            private static readonly string permanentMapping = "Permanent";

            public Optional<bool> Permanent
            {
                get
                {
                    return this.Json.GetOptionalBoolean(permanentMapping);
                }
                set
                {
                    this.Json.SetOptionalBoolean(permanentMapping, value);
                }
            }

            private static readonly string isNewMapping = "IsNew";

            public Optional<bool> IsNew
            {
                get
                {
                    return this.Json.GetOptionalBoolean(isNewMapping);
                }
                set
                {
                    this.Json.SetOptionalBoolean(isNewMapping, value);
                }
            }

            /// <summary>
            /// The JSON key for the request type, alongside the other field keys above.
            /// </summary>
            private static readonly string requestTypeMapping = "RequestType";
        }

        /// <summary>
        /// Key for a message made of Id and BoxId, used in hash sets to mark and match removed
        /// messages.
        /// </summary>
        private struct MessageId
        {
            public string Id { get; set; }
            public string BoxId { get; set; }

            public MessageId(JsonMessage value)
            {
                this.Id = (string)value.Id;
                this.BoxId = (string)value.BoxId;
            }

            public override bool Equals(object obj)
            {
                if (obj is MessageId)
                {
                    var instance = (MessageId)obj;
                    return
                        string.Equals(this.Id, instance.Id) &&
                        string.Equals(this.BoxId, instance.BoxId);
                }
                return false;
            }

            public override int GetHashCode()
            {
                // Adds the two hashes, so swapping Id and BoxId gives the same hash; Equals still
                // tells them apart. A null part counts as 0.
                return (this.Id?.GetHashCode() ?? 0) + (this.BoxId?.GetHashCode() ?? 0);
            }

            public JsonValue ToJson()
            {
                // Stored as a two-element array in the order Id then BoxId, which is the order
                // FromJson reads back.
                var values = new JsonValue[] { this.Id, this.BoxId };
                return new JsonArray(values);
            }

            public static Optional<MessageId> FromJson(JsonValue value)
            {
                var array = value as JsonArray;
                // Extra elements beyond the first two are ignored.
                if (array != null && array.Count >= 2)
                    return new MessageId()
                    {
                        Id = RequestUtils.ToString(array[0]),
                        BoxId = RequestUtils.ToString(array[1])
                    };
                // Any other shape returns an unset Optional, which the LocalyRemovedMessages
                // getter filters out.
                return default(Optional<MessageId>);
            }
        }
    }
}
