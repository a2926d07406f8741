/*
 * Keeps nine kinds of cached request results, each tied to its own file under one folder, and
 * creates each one lazily on first access from that file, falling back to the supplier. The
 * constructor wires every entry with a loader, supplier, updater and saver, then gathers them into
 * a fixed array. Update, Delete and Save all walk that array in the same order. Update wraps a
 * sequential refresh in a SessionRequest that stops at the first failed entry. Each updater reads
 * Session when it runs, so the session must be set before the request executes, and Save writes
 * back only entries that have been materialized.
 */
namespace Shared.Data
{
    using Api;
    using Api.CachedRequests.CallData;
    using Api.CachedRequests.Configuration;
    using Api.CachedRequests.FaxVoiceMail;
    using Api.CachedRequests.Group;
    using Api.CachedRequests.MsnCallForwarding;
    using Api.CachedRequests.PhoneBook;
    using Api.CachedRequests.SystemInfo;
    using Api.CachedRequests.Subscriber;
    using Utils;
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    public class CachedRequests
    {
        /// <summary>
        /// Every updater lambda reads this field at the moment it runs rather than capturing it at
        /// construction, so replacing the session affects all later updates of every entry.
        /// </summary>
        private ISession m_session;

        public ISession Session
        {
            get => m_session;
            set
            {
                if (m_session != value)
                {
                    m_session = value;
                }
            }
        }

        /// <summary>
        /// Each accessor reads Entry.Value, so the first access to a property triggers that entry's
        /// load from its file or its supplier.
        /// </summary>
        public CachedMsnCallForwardingRequests MsnCallForwardingRequests => m_msnCallForwardingRequestsEntry.Entry.Value;
        public CachedPhoneBookRequests         PhoneBookRequests         => m_phoneBookRequestsEntry        .Entry.Value;
        public CachedSubscriberRequests         SubscriberRequests         => m_subscriberRequestsEntry.Entry.Value;
        public CachedSystemInfoRequests        SystemInfoRequests        => m_systemInfoRequestsEntry       .Entry.Value;
        public CachedSystemConnectionsRequests SystemConnectionsRequests => m_systemConnectionsEntry        .Entry.Value;
        public CachedCallDataRequests          CallDataRequests          => m_callDataRequestsEntry         .Entry.Value;
        public CachedFaxVoiceMailRequests      FaxVoiceMailRequests      => m_faxVoiceMailRequestsEntry     .Entry.Value;
        public CachedConfigurationRequests     ConfigurationRequests     => m_configurationRequestsEntry    .Entry.Value;
        public CachedGroupRequests             GroupRequests             => m_groupRequestsEntry           .Entry.Value;

        /// <summary>
        /// Each entry's file is this folder plus a fixed name, for example the folder plus
        /// MsnCallForwardingRequests. Nothing is read here, because loading is deferred until a
        /// value is needed.
        /// </summary>
        public CachedRequests(RelativePath folderPath)
        {
            m_folderPath = folderPath;

            m_msnCallForwardingRequestsEntry = new CachedRequestsEntry<CachedMsnCallForwardingRequests>(
                    path     : new RelativePath(m_folderPath, "MsnCallForwardingRequests").Path,
                    loader   : source  => CachedMsnCallForwardingRequests.Load(source),
                    supplier : () => new CachedMsnCallForwardingRequests(),
                    updater  : async (requests, cancellationToken) => (await requests.Update(m_session).ToAwaitable(cancellationToken)).Value.Successful,
                    saver    : (requests, target) => requests.Save(target)
            );

            m_phoneBookRequestsEntry = new CachedRequestsEntry<CachedPhoneBookRequests>(
                    path     : new RelativePath(m_folderPath, "PhoneBookRequests").Path,
                    loader   : source  => CachedPhoneBookRequests.Load(source),
                    supplier : () => new CachedPhoneBookRequests(),
                    updater  : async (requests, cancellationToken) => (await requests.Update(m_session).ToAwaitable(cancellationToken)).Value.Successful,
                    saver    : (requests, target) => requests.Save(target)
            );

            m_subscriberRequestsEntry = new CachedRequestsEntry<CachedSubscriberRequests>(
                    path     : new RelativePath(m_folderPath, "SubscriberRequests").Path,
                    loader   : source  => CachedSubscriberRequests.Load(source),
                    supplier : () => new CachedSubscriberRequests(),
                    updater  : async (requests, cancellationToken) => (await requests.Update(m_session).ToAwaitable(cancellationToken)).Value.Successful,
                    saver    : (requests, target) => requests.Save(target)
            );

            m_systemInfoRequestsEntry = new CachedRequestsEntry<CachedSystemInfoRequests>(
                    path     : new RelativePath(m_folderPath, "SystemInfoRequests").Path,
                    loader   : source  => CachedSystemInfoRequests.Load(source),
                    supplier : () => new CachedSystemInfoRequests(),
                    updater  : async (requests, cancellationToken) => (await requests.Update(m_session).ToAwaitable(cancellationToken)).Value.Successful,
                    saver    : (requests, target) => requests.Save(target)
            );

            m_systemConnectionsEntry = new CachedRequestsEntry<CachedSystemConnectionsRequests>(
                    path     : new RelativePath(m_folderPath, "SystemConnectionsRequests").Path,
                    loader   : source  => CachedSystemConnectionsRequests.Load(source),
                    supplier : () => new CachedSystemConnectionsRequests(),
                    updater  : async (requests, cancellationToken) => (await requests.Update(m_session).ToAwaitable(cancellationToken)).Value.Successful,
                    saver    : (requests, target) => requests.Save(target)
            );

            m_callDataRequestsEntry = new CachedRequestsEntry<CachedCallDataRequests>(
                    path     : new RelativePath(m_folderPath, "CallDataRequests").Path,
                    loader   : source  => CachedCallDataRequests.Load(source),
                    supplier : () => new CachedCallDataRequests(),
                    updater  : async (requests, cancellationToken) => (await requests.Update(m_session).ToAwaitable(cancellationToken)).Value.Successful,
                    saver    : (requests, target) => requests.Save(target)
            );

            // Unlike the others, this loader also receives the folder's working directory. Its
            // supplier is given a separate FaxVoiceMailRequestsData path beside the cache file, so
            // a fresh instance has its own data location from the start.
            m_faxVoiceMailRequestsEntry = new CachedRequestsEntry<CachedFaxVoiceMailRequests>(
                    path     : new RelativePath(m_folderPath, "FaxVoiceMailRequests").Path,
                    loader   : source  => CachedFaxVoiceMailRequests.Load(source, folderPath.WorkingDirectory),
                    supplier : () => new CachedFaxVoiceMailRequests(new RelativePath(m_folderPath, "FaxVoiceMailRequestsData")),
                    updater  : async (requests, cancellationToken) => (await requests.Update(m_session).ToAwaitable(cancellationToken)).Value.Successful,
                    saver    : (requests, target) => requests.Save(target)
            );

            m_configurationRequestsEntry = new CachedRequestsEntry<CachedConfigurationRequests>(
                    path     : new RelativePath(m_folderPath, "ConfigurationRequests").Path,
                    loader   : source  => CachedConfigurationRequests.Load(source),
                    supplier : () => new CachedConfigurationRequests(),
                    updater  : async (requests, cancellationToken) => (await requests.Update(m_session).ToAwaitable(cancellationToken)).Value.Successful,
                    saver    : (requests, target) => requests.Save(target)
            );

            m_groupRequestsEntry = new CachedRequestsEntry<CachedGroupRequests>(
                    path     : new RelativePath(m_folderPath, "GroupRequests").Path,
                    loader   : source  => CachedGroupRequests.Load(source),
                    supplier : () => new CachedGroupRequests(),
                    updater  : async (requests, cancellationToken) => (await requests.Update(m_session).ToAwaitable(cancellationToken)).Value.Successful,
                    saver    : (requests, target) => requests.Save(target)
            );

            // Array order fixes the order in which Update refreshes entries. Because Update stops
            // at the first failure, a failing entry early in this list keeps every later one from
            // being refreshed.
            m_entries = new ICachedRequestsEntry[] { m_msnCallForwardingRequestsEntry, m_phoneBookRequestsEntry, m_subscriberRequestsEntry, m_systemInfoRequestsEntry, m_systemConnectionsEntry, m_callDataRequestsEntry, m_faxVoiceMailRequestsEntry, m_configurationRequestsEntry, m_groupRequestsEntry };
        }

        /// <summary>
        /// With all false, entries that have never been materialized are skipped and count as
        /// successful, so only data already in use is refreshed. With all true every entry is
        /// updated, which forces each one to load first because UpdateAsync reads Entry.Value.
        /// </summary>
        public SessionRequest Update(bool all = false)
        {
            return SessionRequest.Create(async cancellationToken =>
            {
                bool success = false;

                foreach (var entry in m_entries)
                {
                    // && binds tighter than ||, so for all=false and an uninitialized entry the
                    // left side is true and UpdateAsync is never called. Example: all=false, the
                    // first entry is initialized and its update returns false, so success is false
                    // and the loop breaks, leaving the other eight untouched.
                    success = !all && !entry.Initialized || await entry.UpdateAsync(cancellationToken);

                    if (!success)
                        break;
                }

                // Carries the last computed value, which is false as soon as any awaited update
                // fails.
                return new SessionResponse(success);
            });
        }

        /// <summary>
        /// Removes every cache file. Entries already in memory get a fresh supplier instance so
        /// they stop showing deleted data. Untouched entries stay deferred and, with their file
        /// gone, fall back to the supplier on first access.
        /// </summary>
        public void Delete()
        {
            foreach (var entry in m_entries)
                entry.Delete();
        }

        /// <summary>
        /// Only materialized entries are written, so the file of an entry that was never accessed
        /// keeps its current content.
        /// </summary>
        public void Save()
        {
            foreach (var entry in m_entries)
                entry.Save();
        }

        /// <summary>
        /// Binds one cached object to its file path and the delegates that create, refresh and
        /// persist it. It exposes them through the untyped interface so the outer class can loop
        /// over entries of different types.
        /// </summary>
        private class CachedRequestsEntry<T> : ICachedRequestsEntry
        {
            private readonly Func<T> m_supplier;
            private readonly Func<T, CancellationToken, Task<bool>> m_updater;
            private readonly Action<T, Stream> m_saver;

            public string Path { get; }
            public Deferred<T> Entry { get; }

            public CachedRequestsEntry(string path, Func<Stream, T> loader, Func<T> supplier, Func<T, CancellationToken, Task<bool>> updater, Action<T, Stream> saver)
            {
                Path = path;
                // The factory runs when Entry.Value is first needed, not here. It tries the file
                // with the loader and otherwise uses the supplier.
                Entry = Deferred.Create(() => FileUtils.TryLoad(path, loader).OrDefault(supplier));
                m_supplier = supplier;
                m_updater = updater;
                m_saver = saver;
            }

            public void Delete()
            {
                FileUtils.TryDelete(Path);

                // The check keeps Delete from forcing a load only to throw the result away.
                // Uninitialized entries are left deferred.
                if (Entry.Initialized)
                    Entry.Value = m_supplier();
            }

            public void Save()
            {
                // Skipping uninitialized entries avoids creating a default value and writing it
                // over a file that was never read.
                if (Entry.Initialized)
                    FileUtils.TryOverride(Path, s => m_saver(Entry.Value, s));
            }

            public bool Initialized => Entry.Initialized;
            /// <summary>
            /// Reading Entry.Value here materializes the entry before the updater works on it. The
            /// returned task yields whatever the updater lambda returns, which is the response's
            /// Successful flag.
            /// </summary>
            public Task<bool> UpdateAsync(CancellationToken cancellationToken) => m_updater(Entry.Value, cancellationToken);
        }

        /// <summary>
        /// Type-independent view of an entry, so that m_entries can hold entries whose T differs
        /// while Update, Delete and Save treat them alike.
        /// </summary>
        private interface ICachedRequestsEntry
        {
            bool Initialized { get; }

            Task<bool> UpdateAsync(CancellationToken cancellationToken);

            void Delete();
            void Save();
        }

        private readonly        RelativePath                                                            m_folderPath;
        private readonly        CachedRequestsEntry<CachedMsnCallForwardingRequests> m_msnCallForwardingRequestsEntry;
        private readonly        CachedRequestsEntry<CachedPhoneBookRequests>         m_phoneBookRequestsEntry;
        private readonly        CachedRequestsEntry<CachedSubscriberRequests>         m_subscriberRequestsEntry;
        private readonly        CachedRequestsEntry<CachedSystemInfoRequests>        m_systemInfoRequestsEntry;
        private readonly        CachedRequestsEntry<CachedSystemConnectionsRequests> m_systemConnectionsEntry;
        private readonly        CachedRequestsEntry<CachedCallDataRequests>          m_callDataRequestsEntry;
        private readonly        CachedRequestsEntry<CachedFaxVoiceMailRequests>      m_faxVoiceMailRequestsEntry;
        private readonly        CachedRequestsEntry<CachedConfigurationRequests>     m_configurationRequestsEntry;
        private readonly        CachedRequestsEntry<CachedGroupRequests>             m_groupRequestsEntry;
        /// <summary>
        /// Holds the same nine entries as the typed fields above, in the order set by the
        /// constructor.
        /// </summary>
        private readonly        ICachedRequestsEntry[]                               m_entries;
    }
}
