/*
 * Shows the phone book list and detail pages on a shared navigation stack and starts calls from
 * them. Show builds list items from the cached phone book categories and keeps a filtered
 * observable copy in step with the page's search text. The overrides supply the detail page and
 * the call dialog. Each call uses a new CallController, given the current user and the parallel
 * forwarding setting from the cached subscriber settings.
 */
using System;
using System.Collections.ObjectModel;
using FmcApp.Data;
using Shared;
using Shared.Controllers;
using Shared.Data;
using Shared.Pages.PhoneBook;
using Shared.PageModels.PhoneBook;
using Shared.Utils;
using Shared.ViewModels;
using Xamarin.Forms;


namespace FmcApp.Controllers
{
	class ContactsController : PhoneBookControllerBase
	{
		private readonly AppProperties m_properties;
		private readonly NavigationPage m_navigationPage;
		private readonly Func<string, bool> m_phoneDialer;
		private readonly CachedRequests m_requests;
		private readonly Action m_showCallForwarding;

		public ContactsController(AppProperties properties, NavigationPage navigationPage, Func<string, bool> phoneDialer, CachedRequests requests, Action showCallForwarding)
		{
			m_properties = properties;
			m_navigationPage = navigationPage;
			m_phoneDialer = phoneDialer;
			m_requests = requests;
			m_showCallForwarding = showCallForwarding;
		}

		public void Show()
		{
			ShowContactsPage();
		}

		private void ShowContactsPage()
		{
			// items is the full, unfiltered list. visibleItems starts as a copy of it and is the
			// only collection the page is bound to, through the mapped Entries.
			var items = CreateItems(m_requests.PhoneBookRequests.Categories);
			var visibleItems = new ObservableCollection<Item>(items);

			var pageModel = new PhoneBookListPageModel
			{
				Entries = visibleItems.Map(item => item.Entry)
			};

			pageModel.AddPropertyChangedHandler(nameof(PhoneBookListPageModel.SearchText), () =>
			{
				// On each SearchText change, visibleItems is updated against the full items list
				// using the new filter, with each item's Index passed as the key.
				visibleItems.Update(items, CreateFilter(pageModel.SearchText), item => item.Index);
			});
			m_navigationPage.PushAsync(new PhoneBookListPage { BindingContext = pageModel, Title = Translations.MainSystemContacts });
		}

		protected override void ShowDetailPage(PhoneBookEntry entry)
		{
			m_navigationPage.PushAsync(new PhoneBookDetailPage { BindingContext = entry });
		}

		protected override void ShowCallDialog(PhoneBookEntry entry, PhoneBookNumber number)
		{
			var callController = new CallController(m_navigationPage, m_phoneDialer);
			// The forwarding setting is read when the dialog opens, not when the page was built,
			// so it reflects the latest cached subscriber settings.
			callController.ShowCallDialog(entry.DisplayName, number.CallNumber, number.Type, m_properties.User, m_requests.SubscriberRequests.Settings.Forwardings.Parallel);
		}

		public void CallFromFixedLine(string number)
		{
			var callController = new CallController(m_navigationPage, m_phoneDialer);
			callController.ShowFmcCall(number, m_properties.User, m_requests.SubscriberRequests.Settings.Forwardings.Parallel);
		}
	}
}
