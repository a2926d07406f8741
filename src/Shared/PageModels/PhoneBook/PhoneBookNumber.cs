/*
 * One callable number of a contact: its label, the number, and the tap command for its call icon.
 */
using System.Windows.Input;

namespace Shared.PageModels.PhoneBook
{
	public class PhoneBookNumber
	{
		public string Type { get; set; }
		public string CallNumber { get; set; }

		public ICommand Command { get; set; }
	}
}
