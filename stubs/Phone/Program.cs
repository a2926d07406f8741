// Stand-in for the phone (Android's part): the console program; commands from standard input, screens to standard output.
namespace Android.StandIn
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			PhoneOptions options;
			try
			{
				options = PhoneOptions.Parse(args);
			}
			catch (ArgumentException e)
			{
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine(PhoneOptions.Usage);
				return 2;
			}
			options.Log = Console.Out;
			var phone = Phone.Start(options);
			Console.WriteLine(phone.Screen + Environment.NewLine);
			phone.Shown += text =>
			{
				lock (Console.Out)
					Console.WriteLine(text + Environment.NewLine);
			};
			// piped commands are echoed so that the output reads as a session
			var echo = Console.IsInputRedirected;
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (echo)
				{
					lock (Console.Out)
						Console.WriteLine("> " + line);
				}
				if (line.Trim() == "quit")
					break;
				if (line.Trim() != "")
					phone.Do(line);
			}
			phone.Stop();
			return 0;
		}
	}
}
