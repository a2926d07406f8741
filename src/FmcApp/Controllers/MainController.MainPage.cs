using Xamarin.Forms;

using FmcApp.Pages;
using FmcApp.PageModels;

namespace FmcApp.Controllers
{
	internal partial class MainController
	{
		/// <summary>
		/// Shows the main page with its status and wires its commands to the controller.
		/// </summary>
		private void ShowMainPage()
		{
			var model = new MainPageModel
			{
				CallForwardingCommand = CreateMainPageCommand(ShowCallForwardingPage),
				SynchronizeCommand = CreateMainPageCommand(() => _ = SynchronizeAsync(true, true, true)),
				LogoutCommand = CreateMainPageCommand(() => _ = LogoutAsync()),
				ResetAppCommand = CreateMainPageCommand(() => _ = ResetAsync()),
				AppInfoCommand = CreateMainPageCommand(ShowAppInfoPage),
				SystemContactsCommand = CreateMainPageCommand(() => new ContactsController(m_properties, m_detailPage, m_phoneDialer, m_requests, ShowCallForwardingPage).Show()),
				PhoneContactsCommand = CreateMainPageCommand(m_contactPhonePicker.RequestPick),
				DialCommand = CreateMainPageCommand(ShowDialPage)
			};

			m_page = new MainPage
			{
				BindingContext = model
			};
			m_detailPage = (NavigationPage)m_page.Detail;

			// replaces the handler of an earlier main page (after logout and login); a finished sync also brings the forwardings up to date
			StatusUpdate = () =>
			{
				UpdateMainPageModel(model);
				UpdateMainPageStatus(model);
			};
			UpdateMainPageModel(model);
			UpdateMainPageStatus(model);

			m_pageSetter(m_page);
		}
	}
}
