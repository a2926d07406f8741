/*
 * Page model for a dial screen: a number string plus call and back commands, each stored through
 * SetProperty. No command is created here, so the owner must assign CallCommand and BackCommand
 * before the page uses them.
 */
using System.Windows.Input;
using Shared.Utils;
using Shared.ViewModels;

namespace Shared.PageModels
{
	public class DialPageModel : ViewModel
	{
		private string m_number;

		public string Number
		{
			get
			{
				return m_number;
			}
			set
			{
				SetProperty(ref m_number, value);
			}
		}

		private ICommand m_callCommand;

		public ICommand CallCommand
		{
			get
			{
				return m_callCommand;
			}
			set
			{
				SetProperty(ref m_callCommand, value);
			}
		}

		private ICommand m_backCommand;

		public ICommand BackCommand
		{
			get
			{
				return m_backCommand;
			}
			set
			{
				SetProperty(ref m_backCommand, value);
			}
		}
	}
}
