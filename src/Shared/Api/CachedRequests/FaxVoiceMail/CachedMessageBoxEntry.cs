/*
 * Groups one message box with its messages and gives the box its own subfolder for message files.
 * Messages are taken from a shared collection and filtered by box id, and each message is created
 * with the box folder so that it can build its own file path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Shared.Utils;
using Shared.Api.Requests.FaxVoiceMail;

namespace Shared.Api.CachedRequests.FaxVoiceMail
{
	public class CachedMessageBoxEntry
	{
		private readonly JsonMessageBox m_value;
		private readonly IEnumerable<JsonMessage> m_messages;
		private readonly string m_messageDirectoryName;
		private readonly string m_messageDirectoryPath;

		// Constructors //

		public CachedMessageBoxEntry(JsonMessageBox value, IEnumerable<JsonMessage> messages, string messageDirectoryPath)
		{
			m_value = value;
			m_messages = messages;

			if (messageDirectoryPath != null)
			{
				// Id reads m_value, so m_value has to be assigned above first.
				var boxId = Id.Value;

				// DirectoryName and DirectoryPath stay null unless both a base path and a box id
				// exist. Messages then get a null folder, and their FileName is null.
				if (boxId != null)
				{
					m_messageDirectoryName = boxId;
					m_messageDirectoryPath = Path.Combine(messageDirectoryPath, m_messageDirectoryName);
				}
			}
		}

		// Properties //

		public string DirectoryName => m_messageDirectoryName;
		public string DirectoryPath => m_messageDirectoryPath;

		/// <summary>
		/// Filters on each enumeration, keeping messages whose BoxId equals this box's Id by
		/// ordinal comparison, and creates new entries every time.
		/// </summary>
		public IEnumerable<CachedMessageEntry> Messages => m_messages.Where((v) => string.Equals(v.BoxId.Value, m_value.Id.Value)).Select((v) => new CachedMessageEntry(v, m_messageDirectoryPath));

		public Optional<string> Id => m_value.Id;
		public Optional<MessageType> Type => m_value.Type;
		public Optional<bool> Enabled => m_value.Enabled;
		public Optional<bool> Permanent => m_value.Permanent;
		public Optional<string> Name => m_value.Name;
	}
}
