using System.Net;
using Pbx;
using Shared.Api;

namespace FmcApp.Tests
{
	/// <summary>
	/// The stand-in PBX (stubs/Pbx) in the test process, on free ports, with a fresh state from its data file.
	/// Use it as a fixture (IClassFixture, or InitializeAsync/DisposeAsync from a test's own IAsyncLifetime) or with <c>await using</c>.
	/// </summary>
	public sealed class PbxFixture : IAsyncLifetime, IAsyncDisposable
	{
		private readonly PbxOptions m_options;

		/// <summary>A PBX on a free HTTPS port and a free UDP search port.</summary>
		public PbxFixture() : this(new PbxOptions { Port = 0, SearchPort = 0 })
		{
		}

		/// <summary>A PBX with these options (Port 0 and SearchPort 0 pick free ports).</summary>
		public PbxFixture(PbxOptions options)
		{
			m_options = options;
		}

		/// <summary>Starts a PBX with these options (free ports if null).</summary>
		public static async Task<PbxFixture> StartAsync(PbxOptions options = null)
		{
			var fixture = options == null ? new PbxFixture() : new PbxFixture(options);
			await fixture.InitializeAsync();
			return fixture;
		}

		/// <summary>The running server.</summary>
		public PbxServer Server { get; private set; }

		/// <summary>Its HTTPS port on 127.0.0.1.</summary>
		public int Port => Server.Port;

		/// <summary>Its UDP search port on 127.0.0.1 (0 if off).</summary>
		public int SearchPort => Server.SearchPort;

		/// <summary>https://127.0.0.1:Port/</summary>
		public Uri Uri => Server.Uri;

		/// <summary>The SHA-1 hash of its certificate, as the client sees it.</summary>
		public string CertificateHash => Server.CertificateHash;

		/// <summary>Reads the PBX's state under its lock.</summary>
		public T Read<T>(Func<PbxState, T> read)
		{
			lock (Server.State)
			{
				return read(Server.State);
			}
		}

		/// <summary>Changes the PBX's state under its lock.</summary>
		public void Change(Action<PbxState> change)
		{
			lock (Server.State)
			{
				change(Server.State);
			}
		}

		/// <summary>A session for these credentials (none if user is null) that trusts this PBX's certificate and no other.</summary>
		public Session CreateSession(string user = "alice", string password = "secret1")
			=> new Session(Uri, user == null ? null : new NetworkCredential(user, password), c => Task.FromResult(c.GetCertHashString() == CertificateHash));

		/// <summary>Starts the server.</summary>
		public async Task InitializeAsync()
		{
			Server = await PbxServer.StartAsync(m_options);
		}

		/// <summary>Stops the server.</summary>
		public async Task DisposeAsync()
		{
			if (Server != null)
			{
				await Server.DisposeAsync();
				Server = null;
			}
		}

		ValueTask IAsyncDisposable.DisposeAsync() => new ValueTask(DisposeAsync());
	}
}
