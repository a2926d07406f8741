/*
 * Wraps one fax or voicemail message and works out the local file name and path for its content.
 * Both values are computed by lambdas passed to Deferred.Create and exposed through FileName and
 * FilePath. FilePath is built from FileName, and the other properties forward to the wrapped
 * JsonMessage.
 */
using System;
using System.IO;

using Shared.Utils;
using Shared.Api.Requests.FaxVoiceMail;

namespace Shared.Api.CachedRequests.FaxVoiceMail
{
	public class CachedMessageEntry
	{
		private readonly JsonMessage m_value;
		private readonly Deferred<string> m_messageFileName;
		private readonly Deferred<string> m_messageFilePath;

		// Constructors //

		public CachedMessageEntry(JsonMessage value, string messageDirectoryPath)
		{
			m_value = value;

			// Deferred properties

			m_messageFileName = Deferred.Create(() =>
			{
				// Without a folder there is no file name. That also keeps FilePath from passing a
				// null folder to Path.Combine.
				if (messageDirectoryPath != null)
				{
					var messageId = Id.Value;
					var messageType = Type;

					if (messageId != null && messageType.IsSet)
					{
						string fileExtension;

						// Only voicemail (.wav) and fax (.pdf) have a file; any other type gives a
						// null name.
						switch (messageType.Value)
						{
							case MessageType.Voicemail: fileExtension = ".wav"; break;
							case MessageType.Fax: fileExtension = ".pdf"; break;

							default: return null;
						}

						// Name is the date as yyyyMMddHHmmss, then "-", the message id and the
						// extension. For a fax with id "7" and no date, the name is "-7.pdf".
						return Date.Map((v) => v.ToString("yyyyMMddHHmmss")).OrDefault("") + "-" + messageId + fileExtension;
					}
				}

				return null;
			});

			m_messageFilePath = Deferred.Create(() =>
			{
				// Goes through FileName, so the name lambda's checks also decide whether a path
				// exists.
				var messageFileName = FileName;

				if (messageFileName == null)
					return null;

				return Path.Combine(messageDirectoryPath, messageFileName);
			});
		}

		// Properties //

		public string FileName => m_messageFileName.Value;
		public string FilePath => m_messageFilePath.Value;
		public Optional<string> Id => m_value.Id;
		public Optional<string> BoxId => m_value.BoxId;
		public Optional<MessageType> Type => m_value.Type;
		public Optional<string> CallerName => m_value.CallerName;
		public Optional<string> CallerNumber => m_value.CallerNumber;
		public Optional<string> BoxNumber => m_value.BoxNumber;
		public Optional<string> AmtName => m_value.AmtName;
		public Optional<string> DateString => m_value.DateString;
		public Optional<string> TimeString => m_value.TimeString;
		public Optional<string> Length => m_value.Length;
		public Optional<string> FaxResult => m_value.FaxResult;
		public Optional<FaxState> FaxSendResult => m_value.FaxSendResult;
		public Optional<string> FaxTransmittedPages => m_value.FaxTransmittedPages;
		public Optional<bool> Archived => m_value.Archived;
		public Optional<DateTime> Date => m_value.Date;
		public Optional<MessageDirection> Direction => m_value.Direction;
		public Optional<bool> Deleted => m_value.Deleted;
		public Optional<string> ByteSize => m_value.ByteSize;
		public Optional<bool> IsNew => m_value.IsNew;
	}
}
