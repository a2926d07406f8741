/*
 * Runs the logged-in part of the app. Show starts login, and OnLoginCompleted then shows the main
 * page, replays any pending call request and synchronizes system info, call forwardings and
 * contacts through the shared CachedRequests. The in-flight request fields and m_syncFailed hold
 * the sync state, SyncStatus turns them into a three-state connected flag, and StatusUpdate tells
 * listeners to refresh. Forwarding edits write settings through UpdateCallForwardings and then
 * resync forwardings only. Logout and reset clear the session and cached data, save, and go back
 * to the login screen.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Json;
using System.Windows.Input;

using Xamarin.Forms;

using Shared;
using Shared.Api;
using Shared.Api.CachedRequests.Subscriber;
using Shared.Api.Requests.Subscriber;
using Shared.Utils;
using Shared.Async;
using Shared.Data;
using Shared.Pages;
using Shared.PageModels;

using FmcApp.Data;
using FmcApp.Pages;
using FmcApp.PageModels;

namespace FmcApp.Controllers
{
	internal partial class MainController
	{
		private readonly AppProperties m_properties;
		private readonly Func<Page> m_pageGetter;
		private readonly Action<Page> m_pageSetter;

		private MainPage m_page;
		private NavigationPage m_detailPage;
		/// <summary>
		/// Time of the last failed sync. A successful sync clears it, or
		/// DismissSynchronizationFailedAsync clears it a minute later.
		/// </summary>
		private DateTime? m_syncFailed;

		private readonly IContactPhonePicker m_contactPhonePicker;
		private readonly Func<string, bool> m_phoneDialer;

		/// <summary>
		/// Number waiting to be called. It is kept until the user is logged in.
		/// </summary>
		private Optional<string> m_callRequest;

		private readonly CachedRequests m_requests;

		/// <summary>
		/// Request still running for each sync kind, or null. A newer SynchronizeAsync cancels and
		/// replaces it, so the check after each await shows whether this call was overtaken.
		/// </summary>
		private SessionRequest<bool> m_synchronizeCallForwardingsTask;
		private SessionRequest m_synchronizeContactsTask;
		private SessionRequest m_synchronizeSystemInfoTask;

		private event Action StatusUpdate;

		/// <summary>
		/// Null while the forwardings or contacts sync runs; the system info sync does not count
		/// here. Otherwise it is false only if a failure was recorded less than a minute ago.
		/// Example: a failure 30 seconds ago gives 0.5 minutes, so the value is false.
		/// </summary>
		private bool? SyncStatus => m_synchronizeContactsTask == null && m_synchronizeCallForwardingsTask == null 
			? new bool?(!m_syncFailed.HasValue || ((DateTime.Now - m_syncFailed.Value).TotalMinutes >= 1)) 
			: null;

		public Optional<string> CallRequest
		{
			get { return m_callRequest; }
			// If the user is logged in, setting this dials at once. Otherwise OnLoginCompleted
			// replays it.
			set
			{
				m_callRequest = value;
				OnCallRequest();
			}
		}

		private void OnCallRequest()
		{
			if (m_properties.LoggedIn && m_callRequest.IsSet)
			{
				// The picker argument is null because OnContactPhonePicked does not use it.
				OnContactPhonePicked(null, (string) m_callRequest);
				// Cleared so the request is handled only once.
				m_callRequest = default(Optional<string>);
			}
		}

		public MainController(AppProperties properties, Func<Page> pageGetter, Action<Page> pageSetter, IContactPhonePicker contactPhonePicker, Func<string, bool> phoneDialer)
		{
			m_properties = properties;
			m_pageGetter = pageGetter;
			m_pageSetter = pageSetter;
			m_phoneDialer = phoneDialer;
			m_contactPhonePicker = contactPhonePicker;
			// Picked contact numbers go through the same dialing path as call requests.
			m_contactPhonePicker.Picked += OnContactPhonePicked;
			m_requests = new CachedRequests(m_properties.User.Folder);
		}

		public void Save()
		{
			// Cached responses are kept only when credentials are saved. Properties are saved
			// either way.
			if (m_properties.User.SaveCredentials)
			{
				m_requests.Save();
			}
			m_properties.Save();
		}

		public void Show()
		{
			// CheckLoginAsync checks a stored session. OnLoginCompleted runs after login succeeds.
			new LoginController(
				m_properties, m_pageGetter, m_pageSetter, m_requests,
				CheckLoginAsync,
				OnLoginCompleted)
				.Show();
		}

		public void Resume()
		{
			// Retries system info and forwardings only after a recorded failure. Contacts are not
			// reloaded.
			if (m_syncFailed.HasValue)
			{
				SynchronizeAsync(true, true, false);
			}
		}

		private static async Task<bool> CheckLoginAsync(CachedRequests requests)
		{
			// A successful subscriber update shows that the session still works.
			SessionResponse<bool> response = await requests.SubscriberRequests.Update(requests.Session);
			return response.Successful;
		}

		private void OnLoginCompleted()
		{
			m_properties.LoggedIn = true;

			ShowMainPage();
			TaskUtils.RunOnUIThread(OnCallRequest);

			// Not awaited. The page is shown while the sync runs.
			SynchronizeAsync(true, true, true);
		}

		private async Task SynchronizeAsync(bool systemInfo, bool callForwardings, bool contacts)
		{
			// Collects failures only from requests that were not replaced while awaited.
			bool failed = false;

			if (systemInfo)
			{
				SessionRequest request = m_requests.SystemInfoRequests.Update(m_requests.Session);

				// Cancels the older request. That call's await then finds the field changed and
				// leaves its result out.
				m_synchronizeSystemInfoTask?.Cancel();
				m_synchronizeSystemInfoTask = request;

				SessionResponse response = await m_synchronizeSystemInfoTask;
				// If another call replaced the field during the await, this call neither clears
				// the field nor counts its result.
				if (request == m_synchronizeSystemInfoTask)
				{
					m_synchronizeSystemInfoTask = null;

					failed |= !response.Successful;
				}
			}

			if (callForwardings)
			{
				SessionRequest<bool> request = m_requests.SubscriberRequests.Update(m_requests.Session);

				m_synchronizeCallForwardingsTask?.Cancel();
				m_synchronizeCallForwardingsTask = request;
				// Lets listeners see SyncStatus turn null, meaning sync is in progress.
				StatusUpdate?.Invoke();

				SessionResponse<bool> response = await m_synchronizeCallForwardingsTask;
				if (request == m_synchronizeCallForwardingsTask)
				{
					m_synchronizeCallForwardingsTask = null;

					failed |= !response.Successful;
				}
			}

			// Contacts are skipped if an earlier step in this call failed.
			if (!failed && contacts)
			{
				SessionRequest request = m_requests.PhoneBookRequests.Update(m_requests.Session);

				m_synchronizeContactsTask?.Cancel();
				m_synchronizeContactsTask = request;
				StatusUpdate?.Invoke();

				SessionResponse response = await m_synchronizeContactsTask;
				if (request == m_synchronizeContactsTask)
				{
					m_synchronizeContactsTask = null;

					failed |= !response.Successful;
				}
			}

			// Only a call that leaves no forwarding or contacts request running sets the final
			// status.
			if (m_synchronizeCallForwardingsTask == null && m_synchronizeContactsTask == null)
			{
				m_syncFailed = !failed ? null as DateTime? : DateTime.Now;

				StatusUpdate?.Invoke();
				// Not awaited. It clears the failure flag after a minute.
				DismissSynchronizationFailedAsync();
			}

			// Saves after every run, including runs that were overtaken.
			Save();
		}

		private async Task DismissSynchronizationFailedAsync()
		{
			if (m_syncFailed.HasValue)
			{
				DateTime syncFailed = m_syncFailed.Value;
				// Time left until one minute has passed since the failure. Example: a failure 20
				// seconds ago gives a 40 second wait.
				TimeSpan delay = TimeSpan.FromMinutes(1) - (DateTime.Now - syncFailed);
				if (delay > TimeSpan.Zero)
				{
					await Task.Delay(delay);
					// A newer failure time, or a success that cleared the flag, takes precedence,
					// so the flag is left alone.
					if (syncFailed != m_syncFailed)
					{
						return;
					}
				}
				m_syncFailed = null;
				StatusUpdate?.Invoke();
			}
		}

		/// <summary>
		/// True only when the detail navigation holds just its root page and no modal page. A null
		/// m_detailPage gives false.
		/// </summary>
		private bool IsMainPageVisible => m_detailPage?.Navigation.NavigationStack.Count == 1 && m_detailPage?.Navigation.ModalStack.Count == 0;

		/// <summary>
		/// Wraps commands so they act only while the main page is on top, so taps from pushed pages
		/// are ignored.
		/// </summary>
		private ICommand CreateMainPageCommand(ICommand command)
		{
			return new Command(param =>
			{
				if (IsMainPageVisible)
				{
					CommandUtils.TryExecute(command, param);
				}
			});
		}

		private ICommand CreateMainPageCommand(Action action)
		{
			return new Command(param =>
			{
				if (IsMainPageVisible)
				{
					action();
				}
			});
		}

		private void ShowAppInfoPage()
		{
			AppInfoPageModel pageModel = new AppInfoPageModel
			{
				License = Translations.LicenseLicense,
				AppVersion = SharedApp.Current.Version
			};
			m_detailPage.PushAsync(new AppInfoPage
			{
				BindingContext = pageModel
			});
		}

		private void ShowDialPage()
		{
			DialPageModel pageModel = new DialPageModel
			{
				BackCommand = new Command(() => m_page.Navigation.PopModalAsync()),
			};
			// Setting CallRequest dials the trimmed number at once if the user is logged in. The
			// modal page stays open.
			pageModel.CallCommand = new Command(() => CallRequest = pageModel.Number.Trim());

			m_page.Navigation.PushModalAsync(new NavigationPage(new DialPage
			{
				BindingContext = pageModel
			}));
		}

		private void UpdateMainPageStatus(MainPageModel pageModel)
		{
			pageModel.Connected = SyncStatus;
			pageModel.PendingChanges = m_requests.SubscriberRequests.HasPendingRequests;
		}

		private void UpdateMainPageModel(MainPageModel pageModel)
		{
			UserInfo userInfo = m_properties.User;
			var subscriberSettings = m_requests.SubscriberRequests.Settings;
			var forwardings = subscriberSettings.Forwardings;
			// The forwarding lookups expect both the Unconditional and the Parallel entry to
			// exist.
			var unconditional = forwardings[SubscriberCallForwardingType.Unconditional];
			var parallel = forwardings[SubscriberCallForwardingType.Parallel];

			pageModel.CallForwarding = unconditional.Enabled;
			pageModel.CallForwardingNumber = unconditional.Number;
			pageModel.ParallelCall = parallel.Enabled;
			pageModel.ParallelCallNumber = parallel.Number;

			pageModel.Username = userInfo.UserName;
			pageModel.Connected = SyncStatus;
		}

		private void OnContactPhonePicked(IContactPhonePicker picker, string phone)
		{
			if ((phone != null) && m_properties.LoggedIn)
			{
				// A new ContactsController is made for each number. It gets ShowCallForwardingPage
				// as a callback.
				new ContactsController(m_properties, m_detailPage, m_phoneDialer, m_requests, ShowCallForwardingPage).CallFromFixedLine(phone);
			}
		}

		private void ShowCallForwardingPage()
		{
			UserInfo userInfo = m_properties.User;
			var subscriberSettings = m_requests.SubscriberRequests.Settings;
			var forwardings = subscriberSettings.Forwardings;
			var unconditional = forwardings[SubscriberCallForwardingType.Unconditional];
			var parallel = forwardings[SubscriberCallForwardingType.Parallel];

			CallForwardingPageModel pageModel = new CallForwardingPageModel
			{
				CallForwarding = unconditional.Enabled,
				ParallelCall = parallel.Enabled,
				TargetNumber = parallel.Enabled && !unconditional.Enabled ? parallel.Number : unconditional.Number,
				CallThroughNumber = userInfo.CallThroughNumber,
				Pin = userInfo.Pin
			};

			// Shared by both closures. Any property change sets it, including edits to the
			// call-through number or PIN.
			bool hasChanges = false;
			pageModel.OKCommand = new Command(async () =>
			{
				// The call-through number and PIN are stored on every OK, with blank values stored
				// as null. Forwardings are sent only if something changed.
				userInfo.CallThroughNumber = pageModel.CallThroughNumber.ReplaceNullOrWhitespace(null);
				userInfo.Pin = pageModel.Pin.ReplaceNullOrWhitespace(null);

				if (hasChanges)
				{
					UpdateCallForwardings(pageModel);
					// The main page is refreshed before the sync to show the local values, and
					// again afterwards to show the result.
					UpdateMainPageModel((MainPageModel) m_page.BindingContext);
					await SynchronizeAsync(false, true, false);
					UpdateMainPageModel((MainPageModel) m_page.BindingContext);
				}
			});
			// Keeps the two options exclusive. Example: with ParallelCall on, turning
			// CallForwarding on sets ParallelCall off. The nested event then leaves CallForwarding
			// on, because ParallelCall is now false.
			pageModel.PropertyChanged += (sender, e) =>
			{
				hasChanges = true;
				switch (e.PropertyName)
				{
					case nameof(CallForwardingPageModel.CallForwarding):
						pageModel.ParallelCall = pageModel.ParallelCall && !pageModel.CallForwarding;
						break;

					case nameof(CallForwardingPageModel.ParallelCall):
						pageModel.CallForwarding = pageModel.CallForwarding && !pageModel.ParallelCall;
						break;
				}
			};

			m_detailPage.PushAsync(new CallForwardingPage
			{
				BindingContext = pageModel
			});
		}

		private void UpdateCallForwardings(CallForwardingPageModel model)
		{
			CachedSubscriberRequests subscriberRequests = m_requests.SubscriberRequests;

			if (!model.CallForwarding)
			{
				// When forwarding is off, each non-parallel type is disabled. Unconditional keeps
				// the target number, or an empty string if there is none; the other types get
				// null.
				foreach (SubscriberCallForwardingType type in Enum.GetValues(typeof(SubscriberCallForwardingType)))
				{
					if (type != SubscriberCallForwardingType.Parallel)
					{
						subscriberRequests.SetForwarding(type, false, type == SubscriberCallForwardingType.Unconditional ? (model.TargetNumber ?? "") : null);
					}
				}
			}
			else
			{
				subscriberRequests.SetForwarding(SubscriberCallForwardingType.Unconditional, true, model.TargetNumber ?? "");
			}
			// Parallel is always set last. It carries a number only when it is enabled.
			subscriberRequests.SetForwarding(SubscriberCallForwardingType.Parallel, model.ParallelCall, model.ParallelCall ? (model.TargetNumber ?? "") : null);
		}

		private bool ShowLogoutWarning
		{
			get
			{
				// Warns unless sync has succeeded and neither a call-through number nor a PIN is
				// stored.
				return SyncStatus != true
					|| !string.IsNullOrWhiteSpace(m_properties.User.CallThroughNumber)
					|| !string.IsNullOrWhiteSpace(m_properties.User.Pin);
			}
		}

		private async Task LogoutAsync()
		{
			bool confirm = !ShowLogoutWarning || await m_page.DisplayAlert(Translations.GeneralWarning, Translations.WarningLogout, Translations.GeneralOK, Translations.GeneralCancel);
			if (confirm)
			{
				m_properties.LoggedIn = false;
				// The password is kept only when credentials are saved.
				if (!m_properties.User.SaveCredentials)
				{
					m_properties.User.Password = null;
				}
				m_requests.Delete();
				m_requests.Session = null;

				// Properties are written with LoggedIn false after the cached requests are
				// deleted.
				m_properties.Save();
				Save();

				Show();
			}
		}

		private async Task ResetAsync()
		{
			bool confirm = await m_page.DisplayAlert(Translations.GeneralWarning, Translations.WarningResetApp, Translations.GeneralOK, Translations.GeneralCancel);
			if (confirm)
			{
				m_properties.LoggedIn = false;
				m_requests.Delete();
				m_requests.Session = null;
				// Unlike logout, reset also deletes the stored properties.
				m_properties.Delete();
				Save();

				Show();
			}
		}
	}
}
