/*
 * Answers session commands with canned JSON instead of network traffic, for use where no real
 * server is wanted. Both RequestAsync methods pick a sample builder by the command's prefix and
 * return its JSON as a stream, or a default, unsuccessful response when no prefix matches. The
 * ISession implementation runs that lookup on the thread pool through SessionRequest.Run and, once
 * Close has set m_closed, hands back an already completed unsuccessful response instead. Each
 * builder writes JSON text into a StringBuilder and parses it with JsonValue.Parse, so malformed
 * text would surface as a parse exception inside the request.
 */
using System;
using System.IO;
using System.Json;
using System.Text;
using System.Threading.Tasks;
using Shared.Async;

namespace Shared.Api
{
	/// <summary>
	/// Implements a sample session to return dummy data.
	/// </summary>
	internal class SampleSession : ISession
	{
		/// <summary>
		/// The flag indicating if the session is closed.
		/// </summary>
		private bool m_closed;

		#region ISession

		/// <summary>
		/// Sends a request asynchronously returning the response as soon as it is received.
		/// </summary>
		/// <param name="command">The command to send for the request.</param>
		/// <returns>A task that allows cancelling the request.</returns>
		SessionRequest<Stream> ISession.RequestAsync(string command)
		{
			if (m_closed)
			{
				// The task is already completed with a default response, so Successful is false
				// and Result is null, and a null cancellation action means there is nothing to
				// cancel.
				return SessionRequest.Create<Stream>(Task.FromResult(default(SessionResponse<Stream>)), null);
			}
			return SessionRequest.Run((cancellationToken) =>
			{
				JsonValue data = null;
				// Prefixes are tested in this order and the first match wins, so arguments after
				// the prefix are ignored; for example "app_gespr_list?max=5" yields the sample
				// call list.
				if (command.StartsWith("app_telefonbuch"))
				{
					data = GetSamplePhoneBook();
				}
				else if (command.StartsWith("app_address_categories"))
				{
					data = GetSampleCategory();
				}
				else if (command.StartsWith("app_msn_aws_list"))
				{
					data = GetSampleForwarding();
				}
				else if (command.StartsWith("app_tn_get"))
				{
					data = GetSampleSubscriberProperties();
				}
				else if (command.StartsWith("app_about"))
				{
					data = GetSampleSystemInfo();
				}
				else if (command.StartsWith("app_gespr_list"))
				{
					data = GetSampleCallList();
				}
				else if (command.StartsWith("app_vmf_msg_list"))
				{
					data = GetSampleMessages();
				}
				
				// An unknown command leaves data null, and the default struct reports Successful
				// as false.
				if (data == null)
				{
					return default;
				}
				// The JSON is serialized back to text and encoded with the platform's default
				// encoding; a MemoryStream built from a byte array starts at position zero, so the
				// caller can read it directly.
				return new SessionResponse<Stream>(new MemoryStream(Encoding.Default.GetBytes(data.ToString())));
			});
		}
		#endregion

		/// <summary>
		/// Returns the sample response for the given command synchronously.
		/// </summary>
		/// <param name="command">The command to answer.</param>
		/// <returns>The sample response, unsuccessful if the command is unknown.</returns>
		public SessionResponse<Stream> RequestAsync(string command)
		{
			// Uses the same prefix dispatch as the interface method but returns its result
			// directly and never checks m_closed, so it still answers after Close.
			JsonValue sample = null;
			if (command.StartsWith("app_telefonbuch"))
			{
				sample = GetSamplePhoneBook();
			}
			else if (command.StartsWith("app_address_categories"))
			{
				sample = GetSampleCategory();
			}
			else if (command.StartsWith("app_msn_aws_list"))
			{
				sample = GetSampleForwarding();
			}
			else if (command.StartsWith("app_tn_get"))
			{
				sample = GetSampleSubscriberProperties();
			}
			else if (command.StartsWith("app_about"))
			{
				sample = GetSampleSystemInfo();
			}
			else if (command.StartsWith("app_gespr_list"))
			{
				sample = GetSampleCallList();
			}
			else if (command.StartsWith("app_vmf_msg_list"))
			{
				sample = GetSampleMessages();
			}

			if (sample == null)
			{
				return default;
			}
			// Encoding.Default depends on the runtime and platform, so the byte content of
			// non-ASCII text can differ between environments.
			var bytes = Encoding.Default.GetBytes(sample.ToString());
			return new SessionResponse<Stream>(new MemoryStream(bytes));
		}

		private static JsonValue GetSamplePhoneBook()
		{
			StringBuilder Json = new StringBuilder();
			Json.Append("[");
			// Produces an array of 100 records with identical content, including the same id; a
			// comma goes before every element except the first.
			for (int i = 0; i < 100; i++)
			{
				if (i > 0)
				{
					Json.Append(",");
				}
				Json.Append("{");
				Json.Append("\"id\": 7842,");
				Json.Append("\"surname\": \"Duck\",");
				Json.Append("\"givenname\": \"Daisy\",");
				Json.Append("\"company\": \"Entenhaus AG & CO.KG\",");
				Json.Append("\"displayname\": \"Daisy Duck\",");
				Json.Append("\"number1\": \"0123456789\",");
				Json.Append("\"type1\": 1,");
				Json.Append("\"number2\": \"0987654321\",");
				Json.Append("\"type2\": 2,");
				Json.Append("\"number3\": \"\",");
				Json.Append("\"type3\": 0,");
				Json.Append("\"number4\": \"\",");
				Json.Append("\"type4\": 0");
				Json.Append("}");
			}
			Json.Append("]");
			return JsonValue.Parse(Json.ToString());
		}

		private static JsonValue GetSampleCategory()
		{
			StringBuilder Json = new StringBuilder();
			Json.Append("[");
			// Three entries: "default" is i % 2, giving 0, 1, 0, and "type" is i % 4, giving 0, 1,
			// 2, since i never reaches 3.
			for (int i = 0; i < 3; i++)
			{
				if (i > 0)
				{
					Json.Append(",");
				}
				Json.Append("{");
				Json.Append("\"id\": 4205,");
				Json.Append("\"name\": \"Einkauf\",");
				Json.Append("\"default\": ").Append(i % 2).Append(",");
				Json.Append("\"type\": ").Append(i % 4);
				Json.Append("}");
			}
			Json.Append("]");
			return JsonValue.Parse(Json.ToString());
		}

		private static JsonValue GetSampleForwarding()
		{
			StringBuilder Json = new StringBuilder();
			Json.Append("[");
			// Five entries. The even indices 0, 2 and 4 receive filled forwarding targets, while
			// the odd indices 1 and 3 get empty targets; each name carries its index, from "MSN0"
			// to "MSN4".
			for (int i = 0; i < 5; i++)
			{
				if (i > 0)
				{
					Json.Append(",");
				}
				Json.Append("{");
				if (i % 2 == 0)
				{
					Json.Append("\"msnId\": 6399,");
					Json.Append("\"amtId\": 749,");
					Json.Append("\"name\":  \"MSN" + i + "\",");
					Json.Append("\"rufNummer\": \"4712\",");
					Json.Append("\"awssoforttyp\": 0,");
					Json.Append("\"awssofortziel\": \"6549432\",");
					Json.Append("\"awsnrtyp\": 1,");
					Json.Append("\"awsnrziel\": \"486433241\",");
					Json.Append("\"awsbstyp\": 0,");
					Json.Append("\"awsbsziel\": \"6548911\",");
				}
				else
				{
					Json.Append("\"msnId\": 864,");
					Json.Append("\"amtId\": 749,");
					Json.Append("\"name\":  \"MSN" + i + "\",");
					Json.Append("\"rufNummer\": \"970852\",");
					Json.Append("\"awssoforttyp\": 0,");
					Json.Append("\"awssofortziel\": \"\",");
					Json.Append("\"awsnrtyp\": 0,");
					Json.Append("\"awsnrziel\": \"\",");
					Json.Append("\"awsbstyp\": 0,");
					Json.Append("\"awsbsziel\": \"\",");
				}
				Json.Append("}");
			}
			Json.Append("]");
			return JsonValue.Parse(Json.ToString());
		}

		/// <summary>
		/// Unlike most other builders, this one returns a single object rather than an array.
		/// </summary>
		private static JsonValue GetSampleSubscriberProperties()
		{
			StringBuilder Json = new StringBuilder();
			Json.Append("{");
			Json.Append("\"cfu\": 0,");
			Json.Append("\"cfuNr\": \"486433241\",");
			Json.Append("\"cfb\": 0,");
			Json.Append("\"cfbNr\": \"\",");
			Json.Append("\"cfnr\": 1,");
			Json.Append("\"cfnrNr\": \"6549432\",");
			Json.Append("\"cfnrTime\": 30,");
			Json.Append("\"par\": 0,");
			Json.Append("\"parNr\": \"\",");
			Json.Append("\"dnd\": 1,");
			Json.Append("\"cw\": 0,");
			Json.Append("}");
			return JsonValue.Parse(Json.ToString());
		}

		/// <summary>
		/// Also a single object, parsed from a fixed text with no loop.
		/// </summary>
		private static JsonValue GetSampleSystemInfo()
		{
			StringBuilder Json = new StringBuilder();
			Json.Append("{");
			Json.Append("\"pbx\": \"COMpact 5500R\",");
			Json.Append("\"pbxType\": 35,");
			Json.Append("\"version\": \"Version 6.8A - Build 000 \",");
			Json.Append("\"serial\": \"3142423524\",");
			Json.Append("\"date\": \"01.04.2017\",");
			Json.Append("\"macaddr\": \"00:09:52:00:01:45\",");
			Json.Append("\"svn\": \"00000 \",");
			Json.Append("\"donglesn\": \"-- - \"");
			Json.Append("}");
			return JsonValue.Parse(Json.ToString());
		}

		private static JsonValue GetSampleCallList()
		{
			StringBuilder Json = new StringBuilder();
			Json.Append("[");
			// Five calls whose id is the loop index 0 to 4, with "dir" alternating 0, 1, 0, 1, 0
			// through i % 2.
			for (int i = 0; i < 5; i++)
			{
				if (i > 0)
				{
					Json.Append(",");
				}
				Json.Append("{");
				Json.Append("\"id\": "+ i +",");
				Json.Append("\"extName\": \"Evlador\",");
				Json.Append("\"extRufNr\": \"05550100099\",");
				Json.Append("\"datum\": \"01.04.17\",");
				Json.Append("\"startZeit\": \"12:44:59\",");
				Json.Append("\"msn\": 4711,");
				Json.Append("\"dir\": " + (i%2));
				Json.Append("}");
			}
			Json.Append("]");
			return JsonValue.Parse(Json.ToString());
		}

		private JsonValue GetSampleMessages()
		{
			// Two fixed message records are parsed, cast to JsonObject and placed into a
			// JsonArray, rather than being built in a loop like the other arrays.
			return new JsonArray(
				(JsonObject)JsonValue.Parse("{\"id\": 147357617,\"boxid\": 8209,\"msgtype\": 1,\"extname\": \"Evlador\",\"extrufnr\": \"0555010000\",\"intrufnr\": \"8750\",\"amtname\": \"MSN1\",\"msgdate\": \"04.02.17\",\"msgtime\": \"12:49:14\",\"msglength\": \"00:00:11\",\"msgFaxResult\": 0,\"msgFaxJobState\": 0,\"msgFaxSendPages\": 0,\"msgarchived\": 0,\"msgdatelong\": 1296820154,\"msgisoutgoing\": 0,\"msgdeleted\": 0,\"msgfilelen\": 368684,\"isnewmsg\": 1}"),
				(JsonObject)JsonValue.Parse("{\"id\": 810336319,\"boxid\": 8210,\"msgtype\": 2,\"extname\": \"Evlador\",\"extrufnr\": \"0555010000\",\"intrufnr\": \"9750\",\"amtname\": \"MSN2\",\"msgdate\": \"05.01.17\",\"msgtime\": \"15:36:59\",\"msglength\": \"2\",\"msgFaxResult\": 0,\"msgFaxJobState\": 1,\"msgFaxSendPages\": 2,\"msgarchived\": 0,\"msgdatelong\": 1294238219,\"msgisoutgoing\": 0,\"msgdeleted\": 0,\"msgfilelen\": 557100,\"isnewmsg\": 1}")
				);
		}

		/// <summary>
		/// Closes the session optional after pending requests are completed.
		/// </summary>
		/// <param name="cancel"><value>True</value> to cancel pending requests.</param>
		/// <returns>A task that allows awaiting the closing of the session.</returns>
		public Task Close(bool cancel)
		{
			// Only sets the flag that the interface RequestAsync checks; the cancel argument is
			// not read, and requests already handed to the thread pool are not touched.
			m_closed = true;
			// Closing involves no pending work here, so an already completed task is returned.
			return Task.CompletedTask;
		}
	}
}
