using System.Collections.ObjectModel;
using Shared;
using Shared.Controllers;
using Shared.PageModels;
using Shared.PageModels.PhoneBook;
using Shared.Pages;
using Shared.Pages.PhoneBook;
using Shared.Utils;
using Xamarin.Forms;
using Xamarin.Forms.StandIn;

namespace FmcApp.Tests
{
	/// <summary>
	/// The app's pages and page models on the Xamarin.Forms stand-in: what the user types, taps and sees reaches the page models.
	/// </summary>
	[Collection("App")]
	public class PageBehaviourTests
	{
		public PageBehaviourTests()
		{
			SharedTranslations.Mapping = SharedTranslationsMapping.Instance;
		}

		// The pages and page models of FmcApp are internal: made and read by name.
		static object Create(string typeName, params (string Name, object Value)[] properties)
		{
			var value = Activator.CreateInstance(typeof(App).Assembly.GetType(typeName, true), true);
			foreach (var property in properties)
				Set(value, property.Name, property.Value);
			return value;
		}

		static object Get(object target, string name) => target.GetType().GetProperty(name).GetValue(target);

		static void Set(object target, string name, object value) => target.GetType().GetProperty(name).SetValue(target, value);

		static List<ScreenItem> Items(Page page, string kind) => Host.Screen(page).Where(item => item.Kind == kind).ToList();

		// A call forwarding page pushed onto a shown navigation page, as MainController shows it; OKCommand counts its runs.
		static (NavigationPage Navigation, Page Page, object Model, Func<int> Saved) ShowCallForwardingPage()
		{
			var saved = 0;
			var model = Create("FmcApp.PageModels.CallForwardingPageModel", ("TargetNumber", "0711"), ("OKCommand", new Command(() => saved++)));
			var page = (Page)Create("FmcApp.Pages.CallForwardingPage", ("BindingContext", model));
			var navigation = new NavigationPage(new ContentPage());
			new Application { MainPage = navigation };
			navigation.PushAsync(page);
			return (navigation, page, model, () => saved);
		}

		[Fact]
		public void TypingIntoThePortEntrySetsThePort()
		{
			var model = Create("FmcApp.PageModels.ConnectionPageModel", ("Host", ""), ("Port", "443"));
			var page = (Page)Create("FmcApp.Pages.ConnectionPage", ("BindingContext", model));

			var port = Items(page, "Entry")[1];
			Assert.Equal("443", port.Text);
			Host.Type((Entry)port.Element, "5061");

			Assert.Equal("5061", Get(model, "Port"));
		}

		[Fact]
		public void PhoneBookListShowsOneRowPerEntryAndFewerWhileSearching()
		{
			var page = new PhoneBookListPage { BindingContext = new Contacts().CreatePageModel("Alice Smith", "Bob Jones", "Carol Smith") };
			Assert.Equal(new[] { "Alice Smith", "Bob Jones", "Carol Smith" }, Items(page, "Row").Select(row => row.Text));

			Host.Tap(Items(page, "Toolbar").Single().Element);
			var search = (Entry)Items(page, "Entry").Single().Element;
			Host.Type(search, "smith");
			Assert.Equal(new[] { "Alice Smith", "Carol Smith" }, Items(page, "Row").Select(row => row.Text));

			Host.Type(search, "");
			Assert.Equal(3, Items(page, "Row").Count);
		}

		[Fact]
		public void LeavingCallForwardingSavesAndCancelDiscards()
		{
			var shown = ShowCallForwardingPage();
			shown.Navigation.PopAsync();
			Assert.Equal(1, shown.Saved());

			shown = ShowCallForwardingPage();
			Host.Tap(Items(shown.Page, "Toolbar").Single().Element);
			Assert.NotSame(shown.Page, shown.Navigation.CurrentPage);
			Assert.Equal(0, shown.Saved());
		}

		[Fact]
		public void ParallelCallSwitchWritesThroughAndShowsCallThrough()
		{
			var shown = ShowCallForwardingPage();
			Assert.Single(Items(shown.Page, "Entry"));

			Host.Tap(Items(shown.Page, "Switch")[1].Element);

			Assert.Equal(true, Get(shown.Model, "ParallelCall"));
			var entries = Items(shown.Page, "Entry");
			Assert.Equal(3, entries.Count);
			Host.Type((Entry)entries[1].Element, "0800");
			Assert.Equal("0800", Get(shown.Model, "CallThroughNumber"));
		}

		[Fact]
		public void DialPadTapsReachTheNumber()
		{
			var model = new DialPageModel();
			var page = new DialPage { BindingContext = model };
			var keys = Items(page, "Image").Where(image => image.Tappable).ToDictionary(image => image.Text, image => image.Element);

			Host.Tap(keys["dial_0"]);
			Host.Tap(keys["dial_7"]);
			Host.Tap(keys["dial_1"]);
			Host.Tap(keys["delete_icon"]);

			Assert.Equal("07", model.Number);
			Assert.Equal("07", Items(page, "Label").Single().Text);
		}

		// Wires a phone book list page model the way ContactsController does.
		sealed class Contacts : PhoneBookControllerBase
		{
			public PhoneBookListPageModel CreatePageModel(params string[] names)
			{
				var items = names.Select((name, index) => new Item { Index = index, Entry = new PhoneBookEntry { DisplayName = name, Numbers = new PhoneBookNumber[0] } }).ToArray();
				var visibleItems = new ObservableCollection<Item>(items);
				var pageModel = new PhoneBookListPageModel { Entries = visibleItems.Map(item => item.Entry) };
				pageModel.AddPropertyChangedHandler(nameof(PhoneBookListPageModel.SearchText), () =>
				{
					visibleItems.Update(items, CreateFilter(pageModel.SearchText), item => item.Index);
				});
				return pageModel;
			}

			protected override void ShowDetailPage(PhoneBookEntry entry)
			{
			}

			protected override void ShowCallDialog(PhoneBookEntry entry, PhoneBookNumber number)
			{
			}
		}
	}
}
