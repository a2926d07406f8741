/*
 * Turns cached phone book categories into one sorted list of display entries and builds search
 * predicates over that list. CreateItems merges entries that appear in several categories by entry
 * id, converts each one once through ToEntry and keeps every category id it came from. ToEntry
 * attaches select and call commands that route back to the abstract ShowDetailPage and
 * ShowCallDialog, so a subclass decides what those taps do. CreateFilter returns a predicate meant
 * to run over the resulting Item array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Shared.Api.CachedRequests.PhoneBook;
using Shared.PageModels.PhoneBook;
using Shared.Utils;
using Xamarin.Forms;


namespace Shared.Controllers
{
	public abstract class PhoneBookControllerBase
	{
		protected abstract void ShowDetailPage(PhoneBookEntry entry);
		protected abstract void ShowCallDialog(PhoneBookEntry entry, PhoneBookNumber number);


		protected struct Item
		{
			public int Index { get; set; }
			public PhoneBookEntry Entry { get; set; }
			public List<string> CategoryIds { get; set; }
		}


		/// <summary>
		/// Entries are grouped by Id.Value, and only the first occurrence is converted; for
		/// example, entry 7 listed in categories "A" and "B" becomes one Item with CategoryIds
		/// ["A","B"]. Index is the position after sorting by DisplayName.
		/// </summary>
		protected Item[] CreateItems(IEnumerable<CachedPhoneBookCategory> categories)
		{
			return
				(from category in categories
				from entry in category.Entries
				select new { Entry = entry, CategoryId = category.Id.Value } into item
				group item by item.Entry.Id.Value into itemGroup
				select new { Entry = ToEntry(itemGroup.First().Entry), CategoryIds = new List<string>(from item in itemGroup select item.CategoryId) } into item
				orderby item.Entry.DisplayName
				select item)
				.Select((item, index) => new Item()
				{
					Index = index,
					Entry = item.Entry,
					CategoryIds = item.CategoryIds
				}).ToArray();
		}

		protected PhoneBookEntry ToEntry(CachedPhoneBookEntry cached)
		{
			string displayName = cached.DisplayName;
			// A blank display name falls back to the given name and surname joined by a space.
			if (string.IsNullOrWhiteSpace(displayName))
			{
				displayName = $"{cached.GivenName.ReplaceNullOrWhitespace("")} {cached.Surname.ReplaceNullOrWhitespace("")}";
				displayName = displayName.ReplaceNullOrWhitespace("");
			}

			var entry = new PhoneBookEntry
			{
				DisplayName = displayName,
				Surname = cached.Surname,
				GivenName = cached.GivenName,
				CompanyName = cached.Company
			};
			// The lambda captures this entry object, so the detail page receives the same instance
			// whose Numbers are set below.
			entry.SelectCommand = new Command(() => ShowDetailPage(entry));
			entry.Numbers = cached.Numbers
				.Where(v => !string.IsNullOrWhiteSpace(v.Number))
				.Select(v =>
				{
					var number = new PhoneBookNumber
					{
						CallNumber = v.Number,
						Type = v.Type.Map(PhoneBookEntry.TypeString),
					};
					number.Command = new Command(() => ShowCallDialog(entry, number));
					return number;
				}).ToArray();
			return entry;
		}


		protected Func<Item, bool> CreateFilter(string searchString)
		{
			// The search text is split on spaces, and blank or repeated terms are removed; null or
			// whitespace-only input leaves no terms, which gives a match-all filter.
			var searchStrings = searchString?.Trim()
				.Split(new[] { ' ' })
				.Where(v => !string.IsNullOrWhiteSpace(v))
				.Distinct()
				.ToArray();

			if (searchStrings == null || searchStrings.Length == 0)
			{
				return
					item =>
					{
						return true;
					};
			}
			else
			{
				return
					item =>
					{
						// Every term must appear, ignoring case, in at least one name field or
						// call number, but different terms may match different fields. For
						// example, "anna 0171" matches DisplayName "Anna Berg" with a number
						// containing "0171".
						return searchStrings.All(
							s =>
							{
								var entry = item.Entry;
								return new[] { entry.DisplayName, entry.CompanyName, entry.GivenName, entry.Surname }
								.Concat(entry.Numbers.Select(v => v.CallNumber))
									.Any(v => v != null && v.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0);
							});
					};
			}
		}
	}
}
