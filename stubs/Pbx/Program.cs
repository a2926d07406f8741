// Stand-in for the PBX: the console program; starts the PbxServer and runs until Ctrl+C or the end of standard input.
namespace Pbx
{
	internal static class Program
	{
		private static async Task<int> Main(string[] args)
		{
			PbxOptions options;
			try
			{
				options = PbxOptions.Parse(args);
			}
			catch (Exception e) when (e is ArgumentException or FormatException)
			{
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine("Usage: Pbx [--port 8443] [--search-port 8719 (0: off)] [--data pbx.json] [--firmware \"Version 7.2A - Build 004\"]");
				return 2;
			}
			await using var server = await PbxServer.StartAsync(options);
			var search = server.SearchPort != 0 ? $"search UDP 127.0.0.1:{server.SearchPort}" : "search off";
			Console.WriteLine($"PBX listening on {server.Uri} ({search}), certificate SHA-1 {server.CertificateHash}");
			var stop = new TaskCompletionSource();
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.TrySetResult();
			};
			_ = Task.Run(() =>
			{
				while (Console.In.ReadLine() != null)
				{
				}
				stop.TrySetResult();
			});
			await stop.Task;
			return 0;
		}
	}
}
