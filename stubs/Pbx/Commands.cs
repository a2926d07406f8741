// Stand-in for the PBX: its web API commands (app_*), answered from and applied to the PbxState.
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Pbx
{
	/// <summary>A reply body and its content type.</summary>
	internal sealed record PbxReply(byte[] Body, string ContentType);

	/// <summary>Answers the commands of the PBX web API.</summary>
	internal static class Commands
	{
		private static readonly JsonSerializerOptions m_jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>Runs a command for a user (null for app_about); returns null for an unknown command.</summary>
		public static PbxReply Execute(PbxState state, PbxUser user, string command, Dictionary<string, string> query)
		{
			string Get(string key) => query.TryGetValue(key, out var v) ? v : null;
			switch (command)
			{
				case "app_about":
					return Json(About(state.System));
				case "app_tn_get":
					return Json(Settings(user.Settings));
				case "app_tn_set":
					return Successful(SetSettings(user.Settings, Get("function"), Get("switchOnOff"), Get("number"), Get("cfnrTime")));
				case "app_address_categories":
					return Json(Array(state.Categories.Select(c => new JsonObject { ["id"] = c.Id, ["name"] = c.Name, ["default"] = Flag(c.Default), ["type"] = c.Type })));
				case "app_telefonbuch":
					return Json(Array(state.Contacts.Where(c => c.Categories.Contains(Get("catId"))).Select(Contact)));
				case "app_amt_list":
					return Json(Array(state.Lines.Select(l => new JsonObject { ["amtId"] = l.Id, ["name"] = l.Name })));
				case "app_msn_aws_list":
					return Json(Array(state.Msns.Select(Msn)));
				case "app_msn_aws_set":
					return Successful(SetMsn(state, Get("msnId"), Get("msnTyp"), Get("switchOnOff"), Get("ziel")));
				case "app_gespr_list":
					var calls = state.Calls.Skip(Int(Get("offset")) ?? 0);
					return Json(Array((Int(Get("limit")) is int limit ? calls.Take(limit) : calls).Select(Call)));
				case "app_vmf_mem_state":
					return Json(Storage(state.Storage));
				case "app_set_msg_state":
					var message = FindMessage(state, Get("boxId"), Get("msgId"));
					var isNew = Bool(Get("msgStatus"));
					if (message != null && isNew != null)
					{
						message.IsNew = isNew.Value;
					}
					return Successful(message != null && isNew != null);
				case "app_delete_msg":
					return Successful(state.Messages.Remove(FindMessage(state, Get("boxId"), Get("msgId"))));
				case "app_vmf_box_state":
					var box = state.Boxes.FirstOrDefault(b => b.Id == Get("boxId"));
					var active = Bool(Get("activate"));
					var permanent = Bool(Get("permanent"));
					if (box != null)
					{
						box.Active = active ?? box.Active;
						box.Permanent = permanent ?? box.Permanent;
					}
					return Successful(box != null);
				case "app_vmf_box_list":
					return Json(Array(state.Boxes.Select(b => new JsonObject { ["id"] = b.Id, ["type"] = b.Fax ? 1 : 0, ["active"] = Flag(b.Active), ["permanent"] = Flag(b.Permanent), ["name"] = b.Name })));
				case "app_vmf_msg_list":
					var fax = Get("boxType") switch { "1" => false, "2" => (bool?)true, _ => null };
					var archived = Bool(Get("archived"));
					return Json(Array(state.Messages
						.Select(m => (m, b: state.Boxes.FirstOrDefault(b => b.Id == m.BoxId)))
						.Where(x => x.b != null && (fax == null || x.b.Fax == fax) && (archived == null || x.m.Archived == archived))
						.Select(x => Message(x.m, x.b))));
				case "app_get_msg":
					var file = FindMessage(state, Get("boxId"), Get("msgId"));
					var fileBox = file == null ? null : state.Boxes.FirstOrDefault(b => b.Id == file.BoxId);
					// For app_get_msg this stub builds the file from the message's length alone,
					// so a fax box gets blank PDF pages and a voicemail box gets 8-bit silence. A
					// real PBX instead sends the fax or recording it actually stored, so tests
					// here cannot check a file's content, only its type and size.
					return fileBox == null ? null : new PbxReply(MessageFile(file, fileBox), fileBox.Fax ? "application/pdf" : "audio/wav");
				case "app_konfig_get":
					return query.ContainsKey("autoswitch")
						? Json(new JsonObject { ["autoswitch"] = state.Autoswitch })
						: Json(Array(state.Configurations.Select(c => new JsonObject { ["id"] = c.Id, ["bezeich"] = c.Name, ["identnummer"] = c.Number, ["current"] = c.Current })));
				case "app_konfig_set":
					return Successful(SetConfiguration(state, Get("configId"), query.ContainsKey("configId"), Bool(Get("autoswitch"))));
				case "app_group_logstate":
					return Json(Array(state.Groups.Select(g => new JsonObject { ["grpId"] = g.Id, ["name"] = g.Name, ["nr"] = g.Number, ["kommend"] = Flag(g.Incoming), ["gehend"] = Flag(g.Outgoing) })));
				case "app_group_logchange":
					var group = state.Groups.FirstOrDefault(g => g.Id == Get("grpId"));
					if (group == null)
					{
						return Successful(false);
					}
					group.Incoming = Bool(Get("kommend")) ?? group.Incoming;
					group.Outgoing = Bool(Get("gehend")) ?? group.Outgoing;
					return Json(new JsonObject { ["successful"] = true, ["kommend"] = Flag(group.Incoming), ["gehend"] = Flag(group.Outgoing) });
				default:
					return null;
			}
		}

		private static JsonObject About(PbxSystemInfo info) => new JsonObject
		{
			["pbx"] = info.Name, ["pbxType"] = info.Type, ["version"] = info.Version, ["serial"] = info.Serial,
			["date"] = info.Date, ["macaddr"] = info.Mac, ["svn"] = info.Svn, ["donglesn"] = info.Dongle,
		};

		private static JsonObject Settings(PbxSettings s) => new JsonObject
		{
			["cfu"] = s.Cfu.State, ["cfuNr"] = s.Cfu.Number,
			["cfb"] = s.Cfb.State, ["cfbNr"] = s.Cfb.Number,
			["cfnr"] = s.Cfnr.State, ["cfnrNr"] = s.Cfnr.Number, ["cfnrTime"] = s.CfnrTime.ToString(CultureInfo.InvariantCulture),
			["par"] = s.Par.State, ["parNr"] = s.Par.Number,
			["dnd"] = Flag(s.Dnd), ["cw"] = Flag(s.Cw),
		};

		private static bool SetSettings(PbxSettings s, string function, string switchOnOff, string number, string cfnrTime)
		{
			var state = Int(switchOnOff);
			var time = Int(cfnrTime);
			if ((switchOnOff != null && state is not (0 or 1) && !(function == "par" && state == 2)) || (cfnrTime != null && time == null))
			{
				return false;
			}
			if (function is "cw" or "dnd")
			{
				if (state == null || number != null || cfnrTime != null)
				{
					return false;
				}
				if (function == "cw")
				{
					s.Cw = state == 1;
				}
				else
				{
					s.Dnd = state == 1;
				}
				return true;
			}
			var forwarding = function switch { "cfu" => s.Cfu, "cfb" => s.Cfb, "cfnr" => s.Cfnr, "par" => s.Par, _ => null };
			if (forwarding == null || (time != null && function != "cfnr"))
			{
				return false;
			}
			forwarding.State = state ?? forwarding.State;
			forwarding.Number = number ?? forwarding.Number;
			s.CfnrTime = time ?? s.CfnrTime;
			return true;
		}

		private static JsonObject Contact(PbxContact c)
		{
			var json = new JsonObject { ["id"] = c.Id, ["surname"] = c.Surname, ["givenname"] = c.GivenName, ["company"] = c.Company, ["displayname"] = c.DisplayName };
			for (var i = 0; i < 4; i++)
			{
				json["number" + (i + 1)] = i < c.Numbers.Count ? c.Numbers[i].Number : "";
				json["type" + (i + 1)] = i < c.Numbers.Count ? c.Numbers[i].Type : 0;
			}
			return json;
		}

		private static JsonObject Msn(PbxMsn m) => new JsonObject
		{
			["msnId"] = m.Id, ["amtId"] = m.LineId, ["name"] = m.Name, ["rufNummer"] = m.Number,
			["awssoforttyp"] = m.Unconditional.State, ["awssofortziel"] = m.Unconditional.Number,
			["awsbstyp"] = m.Busy.State, ["awsbsziel"] = m.Busy.Number,
			["awsnrtyp"] = m.NoReply.State, ["awsnrziel"] = m.NoReply.Number,
		};

		private static bool SetMsn(PbxState state, string id, string type, string switchOnOff, string number)
		{
			var msn = state.Msns.FirstOrDefault(m => m.Id == id);
			var forwarding = type switch { "0" => msn?.Unconditional, "1" => msn?.Busy, "2" => msn?.NoReply, _ => null };
			var enabled = Bool(switchOnOff);
			if (forwarding == null || (switchOnOff != null && enabled == null))
			{
				return false;
			}
			forwarding.State = enabled == null ? forwarding.State : enabled.Value ? 1 : 0;
			forwarding.Number = number ?? forwarding.Number;
			return true;
		}

		private static JsonObject Call(PbxCall c) => new JsonObject
		{
			["id"] = c.Id, ["extName"] = c.Name, ["extRufNr"] = c.Number, ["datum"] = Text(c.Date, "dd.MM.yy"), ["startZeit"] = Text(c.Date, "HH:mm:ss"),
			["dauer"] = c.Duration, ["msn"] = c.Msn, ["dir"] = c.Outgoing ? "1" : "0",
		};

		private static JsonObject Storage(PbxStorage s) => new JsonObject
		{
			["storage_type"] = s.Type, ["sdstatus"] = s.Status, ["sdfreeSpace"] = s.FreeSpace, ["sdMBfree"] = s.FreeMB, ["sdMBtotal"] = s.TotalMB,
			["readonly"] = Flag(s.ReadOnly), ["sd_name"] = s.Name, ["sd_rev"] = s.Revision, ["sd_oid"] = s.OemId, ["sd_mid"] = s.ManufacturerId,
			["showSDInfos"] = Flag(s.ShowInfos),
		};

		private static JsonObject Message(PbxMessage m, PbxBox box) => new JsonObject
		{
			["id"] = m.Id, ["boxid"] = m.BoxId, ["msgtype"] = box.Fax ? 2 : 1,
			["extname"] = m.CallerName, ["extrufnr"] = m.CallerNumber, ["intrufnr"] = box.Number, ["amtname"] = m.LineName,
			["msgdate"] = Text(m.Date, "dd.MM.yy"), ["msgtime"] = Text(m.Date, "HH:mm:ss"), ["msglengh"] = m.Length,
			["msgFaxResult"] = m.FaxResult, ["msgFaxJobState"] = m.FaxJobState, ["msgFaxSendPages"] = box.Fax ? m.Length : "0",
			["msgarchived"] = Flag(m.Archived), ["msgdatelong"] = (long)(m.Date - DateTime.UnixEpoch).TotalSeconds, ["msgisoutgoing"] = Flag(m.Outgoing),
			["msgdeleted"] = Flag(m.Deleted), ["msgfilelen"] = MessageFile(m, box).Length.ToString(CultureInfo.InvariantCulture), ["isnewmsg"] = Flag(m.IsNew),
		};

		private static bool SetConfiguration(PbxState state, string id, bool hasId, bool? autoswitch)
		{
			var configuration = state.Configurations.FirstOrDefault(c => c.Id == id);
			if ((hasId && configuration == null) || (!hasId && autoswitch == null))
			{
				return false;
			}
			if (configuration != null)
			{
				state.Configurations.ForEach(c => c.Current = c == configuration);
			}
			state.Autoswitch = autoswitch ?? state.Autoswitch;
			return true;
		}

		private static PbxMessage FindMessage(PbxState state, string boxId, string id) => state.Messages.FirstOrDefault(m => m.BoxId == boxId && m.Id == id);

		/// <summary>A fax's file has as many blank pages as its length says, a voicemail's is silence as long as its length (hh:mm:ss).</summary>
		private static byte[] MessageFile(PbxMessage m, PbxBox box)
			=> box.Fax ? BlankPdf(int.Parse(m.Length, CultureInfo.InvariantCulture)) : SilentWav((int)TimeSpan.Parse(m.Length, CultureInfo.InvariantCulture).TotalSeconds);

		/// <summary>Silence of the given seconds: 8 kHz, 8 bit, mono PCM after the 44-byte header.</summary>
		private static byte[] SilentWav(int seconds)
		{
			var samples = seconds * 8000;
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			writer.Write(36 + samples);
			writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)1);
			writer.Write(8000);
			writer.Write(8000);
			writer.Write((short)1);
			writer.Write((short)8);
			writer.Write(Encoding.ASCII.GetBytes("data"));
			writer.Write(samples);
			writer.Write(Enumerable.Repeat((byte)0x80, samples).ToArray());
			return stream.ToArray();
		}

		/// <summary>A PDF of blank A4 pages.</summary>
		private static byte[] BlankPdf(int pages)
		{
			var kids = string.Join(" ", Enumerable.Range(3, pages).Select(i => $"{i} 0 R"));
			var objects = new[] { "<</Type/Catalog/Pages 2 0 R>>", $"<</Type/Pages/Kids[{kids}]/Count {pages}>>" }
				.Concat(Enumerable.Repeat("<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]>>", pages)).ToArray();
			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			for (var i = 0; i < objects.Length; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
			}
			var xref = pdf.Length;
			pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
			offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
			pdf.Append($"trailer\n<</Size {objects.Length + 1}/Root 1 0 R>>\nstartxref\n{xref}\n%%EOF\n");
			return Encoding.ASCII.GetBytes(pdf.ToString());
		}

		private static PbxReply Json(JsonNode json) => new PbxReply(Encoding.UTF8.GetBytes(json.ToJsonString(m_jsonOptions)), "application/json; charset=utf-8");

		private static PbxReply Successful(bool successful) => Json(new JsonObject { ["successful"] = successful });

		private static JsonArray Array(IEnumerable<JsonObject> items) => new JsonArray(items.ToArray<JsonNode>());

		private static int Flag(bool value) => value ? 1 : 0;

		private static bool? Bool(string value) => value switch { "1" => true, "0" => false, _ => null };

		private static int? Int(string value) => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : null;

		private static string Text(DateTime date, string format) => date.ToString(format, CultureInfo.InvariantCulture);
	}
}
