/*
 * Wraps a parsed call-forwarding JSON value and passes its optional enabled flag and forwarding
 * number through as read-only properties.
 */
using Shared.Api.Requests.MsnCallForwarding;
using Shared.Utils;

namespace Shared.Api.CachedRequests.MsnCallForwarding
{
	public class CachedMsnCallForwarding
	{
		#region requirements

		public CachedMsnCallForwarding(JsonMsnCallForwarding value)
		{
			m_value = value;
		}

		public Optional<bool> Enabled
		{
			get { return m_value.Enabled; }
		}

		public Optional<string> Number
		{
			get { return m_value.Number; }
		}
		#endregion

		readonly JsonMsnCallForwarding m_value;
	}
}
