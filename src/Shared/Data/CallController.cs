/*
 * Lets the user choose between an FMC call and a direct mobile call for a number, then runs that
 * dialing path and shows a warning on the page when it fails. The injected dialer delegate does
 * the actual dialing and returns false when it could not.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Shared.Api.CachedRequests.Subscriber;
using Shared.Utils;
using Xamarin.Forms;


namespace Shared.Data
{
	public class CallController
	{
		private readonly Page m_page;
		private readonly Func<string, bool> m_dialer;


		public CallController(Page page, Func<string, bool> dialer)
		{
			m_page = page;
			m_dialer = dialer;
		}

		public void ShowFmcCall(string number, UserInfo user, CachedSubscriberCallForwarding parallelCall)
		{
			// The FMC path only goes ahead when the user yields a call-through number and parallel
			// call forwarding is enabled with a target number. In that case the call-through
			// number is dialed instead of the original number.
			var callThrough = user.TryGetCallThrough(number);
			if (callThrough != null && parallelCall.Enabled && !string.IsNullOrWhiteSpace(parallelCall.Number))
			{
				ShowMobileCall(callThrough);
			}
			else
			{
				m_page.DisplayAlert(SharedTranslations.GeneralWarning, SharedTranslations.FmcDialerWarningFMCFailed, SharedTranslations.GeneralOK);
			}
		}

		public void ShowMobileCall(string number)
		{
			if (!m_dialer(number))
			{
				m_page.DisplayAlert(SharedTranslations.GeneralWarning, SharedTranslations.FmcDialerWarningDialerFailed, SharedTranslations.GeneralOK);
			}
		}

		public async Task ShowCallDialog(string name, string number, string type, UserInfo user, CachedSubscriberCallForwarding parallelCall)
		{
			var options = new[]
			{
				new { Title = SharedTranslations.FmcDialerFmcCall, Handler = (Action)(() => ShowFmcCall(number, user, parallelCall)) },
				new { Title = SharedTranslations.FmcDialerMobileCall, Handler = (Action)(() => ShowMobileCall(number)) }
			}.ToDictionary(v => v.Title, v => v.Handler);

			// Only the text before the "{0}" placeholder of the translated template is kept, then
			// the name and any non-blank type are appended; "Call {0}", "Anna", "Mobile" gives
			// "Call Anna (Mobile)".
			var title = $"{SharedTranslations.FmcDialerCallTitle.Split(new[] { "{0}" }, StringSplitOptions.None)[0]}{name}{(!string.IsNullOrWhiteSpace(type) ? $" ({type})" : "")}";
			var selected = await m_page.DisplayActionSheet(title, SharedTranslations.GeneralCancel, null, options.Keys.ToArray());
			// The returned button title is looked up in options, and ?.Invoke skips the call when
			// the lookup yields no handler, as with cancel.
			options.GetOptional(selected).Value?.Invoke();
		}
	}
}
