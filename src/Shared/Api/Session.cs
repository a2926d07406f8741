using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Api
{
	/// <summary>   Implements a session to performed HTTP communication requests. </summary>
	public class Session : ISession
	{
		#region Events

		/// <summary> Event queue for all listeners interested in ConnectionChange events. </summary>
		public event Action<ISession, bool> ConnectionChanged;

		#endregion

		/// <summary>   The connection state. </summary>
		private bool m_connected;

		/// <summary> Gets or sets a value indicating whether the conneted. </summary>
		///
		/// <value> True if conneted, false if not. </value>
		public bool Conneted
		{
			get
			{
				return this.m_connected;
			}
			set
			{
				if (this.m_connected != value)
				{
					this.m_connected = value;
					this.ConnectionChanged?.Invoke(this, value);
				}
			}
		}

		/// <summary>   The URI. </summary>
		private readonly Uri m_uri;

		/// <summary>   The credentials. </summary>
		private readonly ICredentials m_credentials;

		/// <summary>   The validate certificate. </summary>
		private readonly Func<X509Certificate, Task<bool>> m_validateCertificate;

		/// <summary>   The request task. </summary>
		private Task<SessionResponse<Stream>> m_requestTask;

		/// <summary>   True to keep alive. </summary>
		private readonly bool m_keepAlive;

		/// <summary>   The cookie container. </summary>
		private CookieContainer m_cookieContainer = new CookieContainer();

		/// <summary>   True to closed. </summary>
		private bool m_closed;

		/// <summary>   True to cancel. </summary>
		private bool m_cancel;

		/// <summary>   The instance lock. </summary>
		private readonly object m_instanceLock = new object();
		
		/// <summary>   Initialises a new instance of the Shared.Api.Session class. </summary>
		/// <param name="uri">                  The base URI. </param>
		/// <param name="credentials">          The credentials. </param>
		/// <param name="validateCertificate">  The validate certificate. </param>
		/// <param name="keepAlive">            (Optional) True to keep alive. </param>
		public Session(Uri uri, ICredentials credentials, Func<X509Certificate, Task<bool>> validateCertificate, bool keepAlive = true)
		{
			this.m_uri = uri;
			this.m_credentials = credentials;
			this.m_validateCertificate = validateCertificate;
			this.m_connected = true;
			this.m_requestTask = Task.FromResult(default(SessionResponse<Stream>));
			this.m_keepAlive = keepAlive;
		}

		/// <summary>   Request asynchronous. </summary>
		/// <param name="previousTask"> The previous task. </param>
		/// <param name="command">      The command. </param>
		/// <param name="cancellationToken"> The cancellation token. </param>
		/// <returns>   A Task&lt;SessionResponse&lt;Stream&gt;&gt; </returns>
		private async Task<SessionResponse<Stream>> RequestAsync(Task previousTask, string command, CancellationToken cancellationToken)
		{
			if (this.m_cancel || cancellationToken.IsCancellationRequested)
			{
				return new SessionResponse<Stream>();
			}
			await previousTask;
			if (cancellationToken.IsCancellationRequested)
			{
				return new SessionResponse<Stream>();
			}
			var request = WebRequest.CreateHttp(new Uri(this.m_uri + command));
			request.CookieContainer = this.m_cookieContainer;
			request.Credentials = this.m_credentials;
			request.Accept = "application/json";
			request.KeepAlive = this.m_keepAlive;
			var requestLock = new object();
			var aborted = false;
			var timeout = TimeSpan.FromSeconds(10);
			Task timeoutTask = null;

			void TimeoutIfNecessary(Task task)
			{
				lock (requestLock)
				{
					if (task == null || task == timeoutTask)
					{
						request.Abort();
						aborted = true;
					}
				}
			}

			using (cancellationToken.Register(() => TimeoutIfNecessary(null)))
			{
				lock (requestLock)
				{
					timeoutTask = Task.Delay(timeout, cancellationToken);
					timeoutTask.ContinueWith(TimeoutIfNecessary);
				}
				request.ServerCertificateValidationCallback += (o, certificate, chain, errors) =>
				{
					var result = (errors == System.Net.Security.SslPolicyErrors.None);
					if (!result)
					{
						lock (requestLock)
						{
							timeoutTask = null;
						}
						if (!aborted)
						{
							result = this.m_validateCertificate(certificate).Result;
							lock (requestLock)
							{
								timeoutTask = Task.Delay(timeout, cancellationToken);
								timeoutTask.ContinueWith(TimeoutIfNecessary);
							}
						}
					}
					return result;
				};
				Stream stream = null;
				try
				{
					var response = await request.GetResponseAsync();
					lock (requestLock)
					{
						timeoutTask = null;
					}

					stream = (response as HttpWebResponse)?.GetResponseStream();
				}
				catch (Exception)
				{
					//Ignore all errors for now.
				}

				return stream == null ? new SessionResponse<Stream>() : new SessionResponse<Stream>(stream);
			}
		}

		/// <summary>   Sends a request asynchronous. Returns the response as soon as it is received. </summary>
		/// <param name="command">  The command to send for the request. </param>
		/// <returns>   A task that allows cancelling the request. </returns>
		public SessionRequest<Stream> RequestAsync(string command)
		{
			lock (this.m_instanceLock)
			{
				if (!this.m_closed)
				{
					var previousTask = this.m_requestTask;
					var request = SessionRequest.Create<Stream>((cancellationToken) => RequestAsync(previousTask, command, cancellationToken));
					this.m_requestTask = request.Task;
					return request;
				}
				else
				{
					return SessionRequest.Create<Stream>((cancellationToken) => Task.FromResult(default(SessionResponse<Stream>)));
				}
			}
		}

		/// <summary>   Close the session. </summary>
		/// <param name="cancel">   Indicates if pending requests shall be cancelled. </param>
		/// <returns>   The task object which supports canceling after the closing is completed. </returns>
		public Task Close(bool cancel)
		{
			lock (this.m_instanceLock)
			{
				this.m_cancel |= cancel;
				if (!this.m_closed)
				{
					this.m_closed = true;
					this.m_requestTask = this.m_requestTask.ContinueWith((t) => default(SessionResponse<Stream>));
				}
				return this.m_requestTask;
			}
		}
	}
}
