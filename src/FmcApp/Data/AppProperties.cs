/*
 * Gives typed, lazily loaded access to a string-keyed property dictionary holding the server and
 * user settings, the license and login flags, and trusted certificate hashes. Each value is parsed
 * from its entry on first access through a Deferred. Save writes back only values that were
 * accessed, and Delete removes all four entries, resets the deferred values, then saves. The flags
 * are stored as key presence; the server and certificates are stored as JSON text.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using Shared.Data;
using Shared.Utils;

namespace FmcApp.Data
{
	public class AppProperties
	{
		private static readonly string serverMapping = "Server";
		private static readonly string licenseAcceptedMapping = "LicenseAccepted";
		private static readonly string loggedInMapping = "LoggedIn";
		private static readonly string trustedCertificatesMapping = "TrustedCertificates";

		private readonly IDictionary<string, object> m_properties;

		private readonly Deferred<ServerInfo> m_server;
		private readonly Deferred<bool> m_licenseAccepted;
		private readonly Deferred<bool> m_loggedIn;
		private readonly Deferred<HashSet<string>> m_trustedCertificates;

		public AppProperties(IDictionary<string, object> properties)
		{
			m_properties = properties;

			// A missing entry yields a new ServerInfo. The loader then makes sure there is at
			// least one user (with SaveCredentials on) and a selected user, so User is set after
			// loading.
			m_server = Deferred.Create(() =>
			{
				var workingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				var server = m_properties.GetOptional(serverMapping).Cast<string>().Map(RequestUtils.ParseJson<JsonObject>).Map(v => ServerInfo.FromJson(v, workingDirectory)).OrDefault(() => new ServerInfo());
				server.Folder = new RelativePath(workingDirectory);

				if (server.Users.Count < 1) server.Users.Add(new UserInfo(server) { SaveCredentials = true });
				if (!(server.User is object)) server.User = server.Users[0];
				server.User.Folder = server.Folder;
				return server;
			});
			// The flag is true whenever the key exists, whatever its value.
			m_licenseAccepted = Deferred.Create(() => m_properties.ContainsKey(licenseAcceptedMapping));
			m_loggedIn = Deferred.Create(() => m_properties.ContainsKey(loggedInMapping));
			// Non-string array elements are skipped, and duplicate hashes collapse into one entry
			// in the set.
			m_trustedCertificates = Deferred.Create(() => m_properties.GetOptional(trustedCertificatesMapping).Cast<string>().Map(RequestUtils.ParseJson<JsonArray>).Map(a => new HashSet<string>(a.Where(v => v.JsonType == JsonType.String).Select(v => (string)v))).OrDefault(new HashSet<string>()));
		}

		public UserInfo User => m_server.Value.User;
		public bool LicenseAccepted { get => m_licenseAccepted.Value; set => m_licenseAccepted.Value = value; }
		public bool LoggedIn { get => m_loggedIn.Value; set => m_loggedIn.Value = value; }
		public HashSet<string> TrustedCertificates => m_trustedCertificates.Value;

		public event Action<AppProperties> Saved;

		public void Delete()
		{
			m_properties.Remove(serverMapping);
			m_properties.Remove(licenseAcceptedMapping);
			m_properties.Remove(loggedInMapping);
			m_properties.Remove(trustedCertificatesMapping);

			m_server.Reset();
			m_licenseAccepted.Reset();
			m_loggedIn.Reset();
			m_trustedCertificates.Reset();

			Save();
		}

		public void Save()
		{
			// Values never read keep their stored text untouched.
			if (m_server.Initialized) m_properties[serverMapping] = m_server.Value.ToJson().ToString();
			// True is stored as an empty-string entry, and false as an empty Optional, matching
			// the key-presence read in the constructor.
			if (m_licenseAccepted.Initialized) m_properties.SetOptional(licenseAcceptedMapping, m_licenseAccepted.Value ? new Optional<string>("") : default(Optional<string>));
			if (m_loggedIn.Initialized) m_properties.SetOptional(loggedInMapping, m_loggedIn.Value ? new Optional<string>("") : default(Optional<string>));
			if (m_trustedCertificates.Initialized) m_properties[trustedCertificatesMapping] = new JsonArray(m_trustedCertificates.Value.Select(v => new JsonPrimitive(v))).ToString();

			// Saved is raised after every save, including the one done by Delete.
			Saved?.Invoke(this);
		}
	}
}
