/*
 * Walks the user through license acceptance, finding and connecting to a PBX server, and login,
 * then calls the completion handler once a session exists. Show picks the first unmet step from
 * AppProperties. Navigate makes the first page shown the root of a new NavigationPage and inserts
 * the earlier steps' pages beneath it, so Back leads from login to connect to license. Every
 * Session built here asks the user, on the UI thread, whether to trust an unknown certificate
 * hash. After each await, results from a superseded attempt are dropped by comparing the current
 * request or session with the one started.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using FmcApp.Data;
using FmcApp.PageModels;
using FmcApp.Pages;
using Shared;
using Shared.Api;
using Shared.Api.Requests.SystemInfo;
using Shared.Async;
using Shared.Controllers;
using Shared.Data;
using Shared.PageModels;
using Shared.Pages;
using Shared.Referenced;
using Shared.Utils;
using Xamarin.Forms;

namespace FmcApp.Controllers
{
	class LoginController
	{
		/// <summary>
		/// Minimum firmware version enforced by both the connect check and the login check.
		/// </summary>
		private static readonly string minFirmware = "7.1A";

		private readonly AppProperties m_properties;
		private readonly CachedRequests m_requests;

		/// <summary>
		/// Cleared by Show so that the next Navigate call creates a fresh NavigationPage and hands
		/// it to m_pageSetter.
		/// </summary>
		private NavigationPage m_page = null;

		private readonly Func<Page> m_pageGetter;
		private readonly Action<Page> m_pageSetter;
		private readonly Func<CachedRequests, Task<bool>> m_checkLoginAsync;
		private readonly Action m_completedHandler;

		/// <summary>
		/// The most recent connect attempt; it is used to cancel that attempt and to ignore
		/// responses from attempts that were replaced.
		/// </summary>
		private SessionRequest<JsonSystemInfo> m_connectRequest = null;

		public LoginController(AppProperties properties, Func<Page> pageGetter, Action<Page> pageSetter, CachedRequests requests, Func<CachedRequests, Task<bool>> checkLoginAsync, Action completedHandler)
		{
			m_properties = properties;
			m_pageGetter = pageGetter;
			m_pageSetter = pageSetter;
			m_requests = requests;
			m_checkLoginAsync = checkLoginAsync;
			m_completedHandler = completedHandler;
		}

		/// <summary>
		/// The outer Task.Run thread blocks on .Result while the alert is shown on the UI thread. A
		/// hash missing from TrustedCertificates triggers a prompt, and accepting it stores the
		/// hash so later connections pass without asking.
		/// </summary>
		private Task<bool> ValidateCertificate(X509Certificate certificate)
		{
			return Task.Run(() =>
			{
				var certificateHash = certificate.GetCertHashString();
				return TaskUtils.RunOnUIThread(async () =>
				{
					var valid = m_properties.TrustedCertificates.Contains(certificateHash);

					if (!valid && await m_pageGetter().DisplayAlert(Translations.GeneralWarning, Translations.WarningInvalidCertificate, Translations.GeneralOK, Translations.GeneralCancel))
					{
						m_properties.TrustedCertificates.Add(certificateHash);
						valid = true;
					}

					return valid;
				}).Result;
			});
		}

		public void Show()
		{
			// The checks run in order: license, then server URI, then login flag plus credentials.
			// Each failed step clears the cached requests before showing its page, and only when
			// all pass is a session built straight from the saved credentials.
			m_page = null;

			if (!m_properties.LicenseAccepted)
			{
				m_requests.Delete();
				ShowLicensePage();
			}
			else if (!(m_properties.User.Server.Uri is object))
			{
				m_requests.Delete();
				ShowConnectPage();
			}
			else if (!m_properties.LoggedIn || !(m_properties.User.Credentials is object))
			{
				m_requests.Delete();
				ShowLoginPage();
			}
			else
			{
				m_requests.Session = new Session(m_properties.User.Server.Uri, m_properties.User.Credentials, ValidateCertificate);
				m_completedHandler();
			}
		}

		private void Navigate(Page page, Action created = null)
		{
			// On the first call, created runs before m_pageSetter, so the pages it inserts beneath
			// the root are in place before the stack is shown. Later calls just push.
			if (!(m_page is object))
			{
				m_page = new NavigationPage(page);
				created?.Invoke();
				m_pageSetter(m_page);
			}
			else m_page.PushAsync(page);
		}

		private void ShowLicensePage()
		{
			Navigate(CreateLicensePage());
		}

		private Page CreateLicensePage()
		{
			var licensePageModel = new LicensePageModel
			{
				License = Translations.LicenseLicense,
				AcceptLicenseCommand = new Command(async () =>
				{
					// Only the first acceptance runs the PBX finder; if the license was already
					// accepted, the command goes straight to the connect page.
					if (!m_properties.LicenseAccepted)
					{
						m_properties.LicenseAccepted = true;
						await ShowPbxFinderAsync();
					}
					ShowConnectPage();
				})
			};
			return new LicensePage(new LicensePage.Translations
			{
				Accept = Translations.GeneralAccept,
				AppTitle = Translations.AppTitleFull,
				PleaseAccept = Translations.LicensePleaseAccept,
				Welcome = Translations.LicenseWelcome
			})
			{ BindingContext = licensePageModel };
		}

		private async Task ShowPbxFinderAsync()
		{
			var pbxFinderPageTranslations = new PbxFinderPage.Translations()
			{
				Title = Translations.SystemConfigurationTitle,
				Searching = Translations.SystemConfigurationSearchingPbx
			};
			// The finder page replaces the whole main page for the search, and the navigation
			// stack is put back afterwards only if it already exists.
			m_pageSetter(new PbxFinderPage(pbxFinderPageTranslations));

			var server = m_properties.User.Server;
			var pbxs = await PbxFinder.FindPbxAsync(TimeSpan.FromSeconds(5));
			// The stored host is overwritten with the first result's address, and ?. leaves it
			// null when that address is null.
			server.Host = pbxs.FirstOrDefault().Address?.ToString();

			if (m_page is object) m_pageSetter(m_page);
		}

		private void ShowConnectPage()
		{
			var connectionPage = CreateConnectPage();
			// When the connect page is the root, the license page is inserted beneath it so Back
			// returns to it.
			Navigate(connectionPage, () => m_page.Navigation.InsertPageBefore(CreateLicensePage(), connectionPage));
		}

		private ConnectionPage CreateConnectPage()
		{
			var pageModel = new ConnectionPageModel(); // Initialized properties in UpdateConnectPageModel
			UpdateConnectPageModel(pageModel);

			pageModel.ConnectCommand = new ExclusiveAsyncCommand(async () =>
			{
				await TryConnectAsync(pageModel, m_properties.User);
			});
			pageModel.PbxFinderCommand = new ExclusiveAsyncCommand(async () =>
			{
				await ShowPbxFinderAsync();
				UpdateConnectPageModel(pageModel);
			});

			return new ConnectionPage { BindingContext = pageModel };
		}

		private void UpdateConnectPageModel(ConnectionPageModel pageModel)
		{
			var user = m_properties.User;
			// A blank host counts as missing: it shows as "", PbxFound is false, and a port of
			// "443" is shown when none is stored.
			var host = user.Server.Host.ReplaceNullOrWhitespace(null);

			pageModel.Host = host ?? "";
			pageModel.Port = user.Server.Port?.ToString() ?? "443";
			pageModel.PbxFound = host is object;
		}

		private async Task TryConnectAsync(ConnectionPageModel pageModel, UserInfo user)
		{
			string warning = null;

			// Port text that does not parse becomes null.
			var port = ParseUtils.ParseInt(pageModel.Port).ToNullable();
			var host = pageModel.Host.ReplaceNullOrWhitespace(null);

			// With no uri, nothing is sent; the warning blames the port when it is missing or
			// outside 0–65535, and otherwise the address.
			var uri = ServerInfo.TryGetUri(host, port);
			if (uri is object)
			{
				pageModel.Connecting = true;

				m_connectRequest?.Cancel();

				var session = new Session(uri, null, ValidateCertificate);
				var request = SystemInfoRequests.RequestInfo(session);
				m_connectRequest = request;

				var response = await m_connectRequest;
				// If another attempt started during the await, this response is dropped and the
				// newer attempt keeps control of Connecting.
				if (m_connectRequest == request)
				{
					pageModel.Connecting = false;

					if (response.Successful)
					{
						// Host, port and PBX name are written to the user's server only after the
						// firmware check passes.
						if (CheckFirmwareController.CheckFirmware(m_page, response.Result.Version, minFirmware))
						{
							user.Server.Host = host;
							user.Server.Port = port;
							user.Server.PbxName = response.Result.PbxName.ReplaceNullOrWhitespace(Translations.GeneralUnknown);

							ShowLoginPage();
						}
					}
					else warning = Translations.WarningConnectionFailed;
				}
			}
			else if (!port.HasValue || port.Value < IPEndPoint.MinPort || port.Value > IPEndPoint.MaxPort) warning = Translations.WarningInvalidPort;
			else warning = Translations.WarningInvalidAddress;

			if (warning is object) m_page.DisplayAlert(Translations.GeneralWarning, warning, Translations.GeneralOK);
		}

		private void ShowLoginPage()
		{
			var user = m_properties.User;
			var pageModel = new LoginPageModel
			{
				PbxName = user.Server.PbxName,
				Username = user.UserName ?? "",
				Password = user.Password ?? "",
				SaveCredentials = user.SaveCredentials
			};

			pageModel.LoginCommand = new ExclusiveAsyncCommand(async () =>
			{
				await TryLoginAsync(pageModel, user);
			});

			var page = new LoginPage { BindingContext = pageModel };
			// When login is the first page shown, the connect and license pages are inserted
			// beneath it in that order.
			Navigate(page, () =>
			{
				var connectPage = CreateConnectPage();
				m_page.Navigation.InsertPageBefore(connectPage, page);
				m_page.Navigation.InsertPageBefore(CreateLicensePage(), connectPage);
			});
		}

		private async Task TryLoginAsync(LoginPageModel pageModel, UserInfo user)
		{
			pageModel.Connecting = true;

			var username = pageModel.Username ?? "";
			var password = pageModel.Password ?? "";

			var oldSession = m_requests.Session;
			var newSession = new Session(user.Server.Uri, new NetworkCredential(username, password), ValidateCertificate);
			// The new session is installed before the old one is closed. After each later await, a
			// changed Session means a newer attempt took over, so this one returns without
			// touching the page model.
			m_requests.Session = newSession;

			if (oldSession is object)
			{
				await oldSession.Close(true);
				if (m_requests.Session != newSession) return;
			}
			var systemResponse = await m_requests.SystemInfoRequests.Update(newSession);
			var systemCheck = systemResponse.Successful;
			if (m_requests.Session != newSession) return;
			// A failed firmware check ends the attempt without the generic authentication alert.
			if (systemCheck && !CheckFirmwareController.CheckFirmware(m_page, m_requests.SystemInfoRequests.Info.Version, minFirmware))
			{
				pageModel.Connecting = false;
				return;
			}
			// The login check runs only if the system info request succeeded.
			var check = systemCheck && await m_checkLoginAsync(m_requests);
			if (m_requests.Session != newSession) return;

			if (check)
			{
				// Entered credentials are stored on the user only after a successful check.
				user.UserName = username;
				user.Password = password;
				user.SaveCredentials = pageModel.SaveCredentials;
				m_completedHandler();
			}
			else m_page.DisplayAlert(Translations.GeneralWarning, Translations.WarningAuthenticatedConnectionFailed, Translations.GeneralOK);

			pageModel.Connecting = false;
		}
	}
}
