/*
 * Backs PhoneBookListPage: Entries feeds the list, and SearchText is bound two-way to the search
 * field. This class only stores the text and does not filter Entries itself.
 */
using System.Collections.Generic;
using Shared.ViewModels;

namespace Shared.PageModels.PhoneBook
{
	public class PhoneBookListPageModel : ViewModel
	{
		private IEnumerable<PhoneBookEntry> m_entries;
		public IEnumerable<PhoneBookEntry> Entries
		{
			get { return m_entries; }
			set { SetProperty(ref m_entries, value); }
		}

		private string m_searchText;
		public string SearchText
		{
			get { return m_searchText; }
			set
			{
				SetProperty(ref m_searchText, value);
			}
		}
	}
}
