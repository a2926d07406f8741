/*
 * One phone book contact prepared for display: name parts, a display name, a selection command and
 * its callable numbers. Unlike the page models, these are plain auto-properties that do not go
 * through SetProperty.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Shared.Api.Requests.PhoneBook;
using Shared.ViewModels;

namespace Shared.PageModels.PhoneBook
{
	public class PhoneBookEntry : ViewModel
	{
		public string Surname { get; set; }
		public string GivenName { get; set; }
		public string CompanyName { get; set; }
		public string DisplayName { get; set; }

		public ICommand SelectCommand { get; set; }

		public IEnumerable<PhoneBookNumber> Numbers { get; set; }

		/// <summary>
		/// Maps a number type to its translated label. Any value other than the five listed cases
		/// returns null, so callers must accept a missing label.
		/// </summary>
		public static string TypeString(PhoneBookNumberType value)
		{
			switch (value)
			{
				case PhoneBookNumberType.Business:
					return SharedTranslations.ContactTypeBusiness;
				case PhoneBookNumberType.Private:
					return SharedTranslations.ContactTypePrivate;
				case PhoneBookNumberType.Mobile:
					return SharedTranslations.ContactTypeMobile;
				case PhoneBookNumberType.FaxBusiness:
					return SharedTranslations.ContactTypeFaxBusiness;
				case PhoneBookNumberType.FaxPrivate:
					return SharedTranslations.ContactTypeFaxPrivate;
				default:
					return null;
			}
		}
	}
}
