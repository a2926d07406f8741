// Stand-in for the PBX: its HTTPS server (Kestrel on 127.0.0.1, self-signed certificate, Basic authentication) and its UDP answer to the PBX search.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Pbx
{
	/// <summary>Options of the stand-in PBX.</summary>
	public sealed class PbxOptions
	{
		/// <summary>HTTPS port on 127.0.0.1; 0 picks a free one.</summary>
		public int Port { get; set; } = 8443;

		/// <summary>UDP port on 127.0.0.1 answering the PBX search; 0 picks a free one, null turns the search answer off.</summary>
		public int? SearchPort { get; set; } = 8719;

		/// <summary>The data file the state is loaded from.</summary>
		public string DataFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "pbx.json");

		/// <summary>Overrides the firmware version of the data file (e.g. "Version 6.8A - Build 000"), if set.</summary>
		public string Firmware { get; set; }

		/// <summary>The certificate to serve (with its private key); if null, a self-signed one is made.</summary>
		public X509Certificate2 Certificate { get; set; }

		/// <summary>Reads the options from a command line: --port N, --search-port N (0: off), --data FILE, --firmware TEXT.</summary>
		public static PbxOptions Parse(string[] args)
		{
			var options = new PbxOptions();
			for (var i = 0; i < args.Length; i += 2)
			{
				var value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException($"Missing value of {args[i]}");
				switch (args[i])
				{
					case "--port":
						options.Port = int.Parse(value);
						break;
					case "--search-port":
						options.SearchPort = int.Parse(value) is var port && port != 0 ? port : null;
						break;
					case "--data":
						options.DataFile = value;
						break;
					case "--firmware":
						options.Firmware = value;
						break;
					default:
						throw new ArgumentException($"Unknown option {args[i]}");
				}
			}
			return options;
		}
	}

	/// <summary>The stand-in PBX: answers the web API from its State and the PBX search over UDP.</summary>
	public sealed class PbxServer : IAsyncDisposable
	{
		/// <summary>The payload of a search probe.</summary>
		public const string SearchProbe = "FMC_PBX_SEARCH";

		/// <summary>The start of a search answer, followed by the PBX name.</summary>
		public const string SearchAnswer = "FMC_PBX ";

		private WebApplication m_app;

		private UdpClient m_udp;

		private readonly CancellationTokenSource m_stop = new CancellationTokenSource();

		private Task m_searchTask = Task.CompletedTask;

		/// <summary>The live state; lock it while reading or changing it from outside.</summary>
		public PbxState State { get; private set; }

		/// <summary>The HTTPS port.</summary>
		public int Port { get; private set; }

		/// <summary>The UDP search port, 0 if off.</summary>
		public int SearchPort { get; private set; }

		/// <summary>The served certificate.</summary>
		public X509Certificate2 Certificate { get; private set; }

		/// <summary>The certificate's SHA-1 hash as the client sees it (uppercase hex).</summary>
		public string CertificateHash => Certificate.GetCertHashString();

		/// <summary>The base URI, https://127.0.0.1:Port/.</summary>
		public Uri Uri => new Uri($"https://127.0.0.1:{Port}/");

		/// <summary>Loads the state and starts serving.</summary>
		public static async Task<PbxServer> StartAsync(PbxOptions options)
		{
			var server = new PbxServer { State = PbxState.Load(options.DataFile), Certificate = options.Certificate ?? CreateCertificate() };
			if (options.Firmware != null)
			{
				server.State.System.Version = options.Firmware;
			}
			var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
			builder.Services.AddSingleton<IHostLifetime, Lifetime>();
			builder.WebHost.UseKestrel(k => k.Listen(IPAddress.Loopback, options.Port, l =>
			{
				l.Protocols = HttpProtocols.Http1;
				l.UseHttps(server.Certificate);
			}));
			server.m_app = builder.Build();
			server.m_app.Run(server.HandleAsync);
			await server.m_app.StartAsync();
			var address = server.m_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
			server.Port = new Uri(address).Port;
			if (options.SearchPort is int searchPort)
			{
				server.m_udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, searchPort));
				server.SearchPort = ((IPEndPoint)server.m_udp.Client.LocalEndPoint).Port;
				server.m_searchTask = server.AnswerSearchAsync();
			}
			return server;
		}

		private static X509Certificate2 CreateCertificate()
		{
			using var key = RSA.Create(2048);
			var request = new CertificateRequest("CN=PBX", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			var names = new SubjectAlternativeNameBuilder();
			names.AddIpAddress(IPAddress.Loopback);
			names.AddDnsName("localhost");
			request.CertificateExtensions.Add(names.Build());
			request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
			using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
			return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
		}

		private async Task HandleAsync(HttpContext context)
		{
			var request = context.Request;
			var response = context.Response;
			if (!HttpMethods.IsGet(request.Method))
			{
				response.StatusCode = StatusCodes.Status405MethodNotAllowed;
				return;
			}
			var command = request.Path.Value?.TrimStart('/') ?? "";
			var user = Authenticate(request.Headers.Authorization);
			if (user == null && command != "app_about")
			{
				response.StatusCode = StatusCodes.Status401Unauthorized;
				response.Headers.WWWAuthenticate = "Basic realm=\"PBX\"";
				return;
			}
			PbxReply reply;
			lock (State)
			{
				reply = Commands.Execute(State, user, command, ParseQuery(request.QueryString.Value));
			}
			if (reply == null)
			{
				response.StatusCode = StatusCodes.Status404NotFound;
				return;
			}
			response.ContentType = reply.ContentType;
			response.ContentLength = reply.Body.Length;
			await response.Body.WriteAsync(reply.Body);
		}

		private PbxUser Authenticate(string authorization)
		{
			if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			try
			{
				var text = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
				var colon = text.IndexOf(':');
				lock (State)
				{
					return colon < 0 ? null : State.FindUser(text.Substring(0, colon), text.Substring(colon + 1));
				}
			}
			catch (FormatException)
			{
				return null;
			}
		}

		/// <summary>Splits a raw query (values sent unescaped by the client) on &amp; and =, unescaping %XX only; a key without = maps to null.</summary>
		internal static Dictionary<string, string> ParseQuery(string query)
		{
			var result = new Dictionary<string, string>();
			foreach (var part in (query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				var equals = part.IndexOf('=');
				result[Unescape(equals < 0 ? part : part.Substring(0, equals))] = equals < 0 ? null : Unescape(part.Substring(equals + 1));
			}
			return result;
		}

		private static string Unescape(string text)
		{
			var bytes = new List<byte>();
			for (var i = 0; i < text.Length; i++)
			{
				if (text[i] == '%' && i + 2 < text.Length && Uri.IsHexDigit(text[i + 1]) && Uri.IsHexDigit(text[i + 2]))
				{
					bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
				{
					bytes.AddRange(Encoding.UTF8.GetBytes(text[i].ToString()));
				}
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}

		private async Task AnswerSearchAsync()
		{
			while (!m_stop.IsCancellationRequested)
			{
				try
				{
					var probe = await m_udp.ReceiveAsync(m_stop.Token);
					if (Encoding.ASCII.GetString(probe.Buffer) == SearchProbe)
					{
						string name;
						lock (State)
						{
							name = State.System.Name;
						}
						await m_udp.SendAsync(Encoding.UTF8.GetBytes(SearchAnswer + name), probe.RemoteEndPoint, m_stop.Token);
					}
				}
				catch (SocketException)
				{
					// A probe's sender went away; keep answering.
				}
				catch (Exception) when (m_stop.IsCancellationRequested)
				{
					return;
				}
			}
		}

		/// <summary>Leaves Ctrl+C and SIGTERM to the process (tests start the server in their own process).</summary>
		private sealed class Lifetime : IHostLifetime
		{
			public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

			public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
		}

		/// <summary>Stops serving.</summary>
		public async ValueTask DisposeAsync()
		{
			m_stop.Cancel();
			m_udp?.Dispose();
			await m_searchTask;
			await m_app.StopAsync();
			await m_app.DisposeAsync();
		}
	}
}
