// Stand-in for the phone (Android's part): how the phone is started.
namespace Android.StandIn
{
	/// <summary>The phone's start options.</summary>
	public sealed class PhoneOptions
	{
		public const string Usage = "Usage: Phone [--data DIR] [--dial NUMBER] [--locale de-DE] [--no-default-dialer]";

		/// <summary>The app's data folder (created if missing).</summary>
		public string DataFolder { get; set; } = "phone-data";

		/// <summary>Start with a <c>tel:</c> dial intent for this number instead of the launcher intent.</summary>
		public string Dial { get; set; }

		/// <summary>The phone's language and region (e.g. de-DE); null: the process's.</summary>
		public string Locale { get; set; }

		/// <summary>No app is the default for calls: dialing shows a chooser.</summary>
		public bool NoDefaultDialer { get; set; }

		/// <summary>Where the phone writes its notes at start (null: nowhere).</summary>
		public TextWriter Log { get; set; }

		public static PhoneOptions Parse(string[] args)
		{
			var options = new PhoneOptions();
			for (int i = 0; i < args.Length; i++)
			{
				string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
				switch (args[i])
				{
					case "--data":
						options.DataFolder = Value();
						break;
					case "--dial":
						options.Dial = Value();
						break;
					case "--locale":
						options.Locale = Value();
						break;
					case "--no-default-dialer":
						options.NoDefaultDialer = true;
						break;
					default:
						throw new ArgumentException("unknown option " + args[i]);
				}
			}
			return options;
		}
	}
}
