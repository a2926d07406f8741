/*
 * Read-only view of one configuration entry: every property forwards to the wrapped
 * JsonConfigurationEntry when read, so this class holds no other state.
 */
using Shared.Utils;
using Shared.Api.Requests.Configuration;

namespace Shared.Api.CachedRequests.Configuration
{
	public class CachedConfigurationEntry
	{
		private readonly JsonConfigurationEntry m_value;

		// Constructors //

		public CachedConfigurationEntry(JsonConfigurationEntry value)
		{
			this.m_value = value;
		}

		// Properties //

		public Optional<string> Id => m_value.Id;
		public Optional<string> Name => m_value.Name;
		public Optional<string> Number => m_value.Number;
		public Optional<bool> Enabled => m_value.Enabled;
	}
}
