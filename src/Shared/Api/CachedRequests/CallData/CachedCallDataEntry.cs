/*
 * Read-only view of one call record: each property forwards to the wrapped JsonCallDataEntry when
 * it is read, so the only state held here is that entry.
 */
using Shared.Utils;
using Shared.Api.Requests.CallData;

namespace Shared.Api.CachedRequests.CallData
{
	public class CachedCallDataEntry
	{
		private readonly JsonCallDataEntry m_value;

		// Constructors //

		public CachedCallDataEntry(JsonCallDataEntry value)
		{
			// Stored as given with no null check, so a null entry fails only when a property is
			// read.
			m_value = value;
		}

		// Properties //

		public Optional<string> Id => m_value.Id;
		public Optional<string> Name => m_value.Name;
		public Optional<string> CallNumber => m_value.CallNumber;
		public Optional<string> Date => m_value.Date;
		public Optional<string> Time => m_value.Time;
		public Optional<string> Duration => m_value.Duration;
		public Optional<string> Msn => m_value.Msn;
		public Optional<CallDirection> Direction => m_value.Direction;
	}
}
