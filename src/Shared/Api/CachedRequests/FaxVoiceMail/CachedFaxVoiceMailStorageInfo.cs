/*
 * Read-only view of the storage information reported for fax and voicemail. Each property forwards
 * to the wrapped JsonFaxVoiceMailStorageInfo when read, so values such as free space and status
 * are exposed as the JSON layer provides them.
 */
using System;

using Shared.Utils;
using Shared.Api.Requests.FaxVoiceMail;

namespace Shared.Api.CachedRequests.FaxVoiceMail
{
	public class CachedFaxVoiceMailStorageInfo
	{
		private readonly JsonFaxVoiceMailStorageInfo m_value;

		// Constructors //

		public CachedFaxVoiceMailStorageInfo(JsonFaxVoiceMailStorageInfo value)
		{
			// The wrapper is fixed at construction, and nothing here checks it for null.
			this.m_value = value;
		}

		// Properties //

		public Optional<FaxVoiceMailStorageType> Type => m_value.Type;
		public Optional<FaxVoiceMailStorageStatus> Status => m_value.Status;
		public Optional<string> FreeSpace => m_value.FreeSpace;
		public Optional<string> FreeSpaceMB => m_value.FreeSpaceMB;
		public Optional<string> TotalSpaceMB => m_value.TotalSpaceMB;
		public Optional<bool> Readonly => m_value.Readonly;
		public Optional<string> Name => m_value.Name;
		public Optional<string> Revision => m_value.Revision;
		public Optional<string> OemId => m_value.OemId;
		public Optional<string> ManufactureId => m_value.ManufactureId;
		public Optional<bool> IsValid => m_value.IsValid;
	}
}
