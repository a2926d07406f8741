// Stand-in for the PBX: the state it keeps (users, settings, phone book, lines, messages, ...), loaded from a data file.
using System.Text.Json;

namespace Pbx
{
	/// <summary>The whole state of the stand-in PBX. Sets change it; lists and gets read it. Lock it while reading or changing it.</summary>
	public sealed class PbxState
	{
		public PbxSystemInfo System { get; set; } = new PbxSystemInfo();
		public List<PbxUser> Users { get; set; } = new List<PbxUser>();
		public List<PbxCategory> Categories { get; set; } = new List<PbxCategory>();
		public List<PbxContact> Contacts { get; set; } = new List<PbxContact>();
		public List<PbxLine> Lines { get; set; } = new List<PbxLine>();
		public List<PbxMsn> Msns { get; set; } = new List<PbxMsn>();
		public List<PbxCall> Calls { get; set; } = new List<PbxCall>();
		public PbxStorage Storage { get; set; } = new PbxStorage();
		public List<PbxBox> Boxes { get; set; } = new List<PbxBox>();
		public List<PbxMessage> Messages { get; set; } = new List<PbxMessage>();
		public List<PbxGroup> Groups { get; set; } = new List<PbxGroup>();
		public List<PbxConfiguration> Configurations { get; set; } = new List<PbxConfiguration>();
		public bool Autoswitch { get; set; }

		/// <summary>Loads the state from a JSON data file (camel-case names of these properties).</summary>
		public static PbxState Load(string path)
		{
			var options = new JsonSerializerOptions(JsonSerializerDefaults.Web) { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			return JsonSerializer.Deserialize<PbxState>(File.ReadAllText(path), options);
		}

		/// <summary>Returns the user with these credentials, or null.</summary>
		public PbxUser FindUser(string name, string password) => Users.FirstOrDefault(u => u.Name == name && u.Password == password);
	}

	public sealed class PbxSystemInfo
	{
		public string Name { get; set; }
		public string Type { get; set; }
		public string Version { get; set; }
		public string Serial { get; set; }
		public string Date { get; set; }
		public string Mac { get; set; }
		public string Svn { get; set; }
		public string Dongle { get; set; }
	}

	public sealed class PbxUser
	{
		public string Name { get; set; }
		public string Password { get; set; }
		public PbxSettings Settings { get; set; } = new PbxSettings();
	}

	/// <summary>A subscriber's own settings (app_tn_get / app_tn_set).</summary>
	public sealed class PbxSettings
	{
		public PbxForwarding Cfu { get; set; } = new PbxForwarding();
		public PbxForwarding Cfb { get; set; } = new PbxForwarding();
		public PbxForwarding Cfnr { get; set; } = new PbxForwarding();
		public int CfnrTime { get; set; } = 20;
		public PbxForwarding Par { get; set; } = new PbxForwarding();
		public bool Dnd { get; set; }
		public bool Cw { get; set; }
	}

	/// <summary>A forwarding: State 0 off, 1 on (2 = on by default, parallel call with new firmware), and its target.</summary>
	public sealed class PbxForwarding
	{
		public int State { get; set; }
		public string Number { get; set; } = "";
	}

	public sealed class PbxCategory
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public bool Default { get; set; }
		public int Type { get; set; }
	}

	public sealed class PbxContact
	{
		public string Id { get; set; }
		public string Surname { get; set; }
		public string GivenName { get; set; }
		public string Company { get; set; }
		public string DisplayName { get; set; }
		public List<string> Categories { get; set; } = new List<string>();
		public List<PbxNumber> Numbers { get; set; } = new List<PbxNumber>();
	}

	/// <summary>A phone-book number; Type 0 user defined, 1 business, 2 private, 3 mobile, 4 fax business, 5 fax private.</summary>
	public sealed class PbxNumber
	{
		public string Number { get; set; }
		public int Type { get; set; }
	}

	public sealed class PbxLine
	{
		public string Id { get; set; }
		public string Name { get; set; }
	}

	public sealed class PbxMsn
	{
		public string Id { get; set; }
		public string LineId { get; set; }
		public string Name { get; set; }
		public string Number { get; set; }
		public PbxForwarding Unconditional { get; set; } = new PbxForwarding();
		public PbxForwarding Busy { get; set; } = new PbxForwarding();
		public PbxForwarding NoReply { get; set; } = new PbxForwarding();
	}

	public sealed class PbxCall
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Number { get; set; }
		public DateTime Date { get; set; }
		public string Duration { get; set; }
		public string Msn { get; set; }
		public bool Outgoing { get; set; }
	}

	public sealed class PbxStorage
	{
		public string Type { get; set; } = "1";
		public string Status { get; set; } = "AVAIL";
		public string FreeSpace { get; set; }
		public string FreeMB { get; set; }
		public string TotalMB { get; set; }
		public bool ReadOnly { get; set; }
		public string Name { get; set; }
		public string Revision { get; set; }
		public string OemId { get; set; }
		public string ManufacturerId { get; set; }
		public bool ShowInfos { get; set; }
	}

	/// <summary>A voicemail box, or a fax box when Fax is set.</summary>
	public sealed class PbxBox
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Number { get; set; }
		public bool Fax { get; set; }
		public bool Active { get; set; }
		public bool Permanent { get; set; }
	}

	/// <summary>A message in a box; its type (voicemail or fax) is its box's. Length is "hh:mm:ss" for voicemail, pages for fax.</summary>
	public sealed class PbxMessage
	{
		public string Id { get; set; }
		public string BoxId { get; set; }
		public string CallerName { get; set; }
		public string CallerNumber { get; set; }
		public string LineName { get; set; }
		public DateTime Date { get; set; }
		public string Length { get; set; }
		public bool IsNew { get; set; }
		public bool Archived { get; set; }
		public bool Outgoing { get; set; }
		public string FaxResult { get; set; }
		public int FaxJobState { get; set; }
		public bool Deleted { get; set; }
	}

	public sealed class PbxGroup
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Number { get; set; }
		public bool Incoming { get; set; }
		public bool Outgoing { get; set; }
	}

	public sealed class PbxConfiguration
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Number { get; set; }
		public bool Current { get; set; }
	}
}
