/*
 * Supplies the two values LicensePage binds to by name: the license text and the accept command.
 * The command is set from outside and stored through SetProperty.
 */
using System.Windows.Input;
using Shared.ViewModels;

namespace Shared.PageModels
{
	public class LicensePageModel : ViewModel
	{
		private ICommand m_acceptLicenseCommand;

		public ICommand AcceptLicenseCommand
		{
			get
			{
				return m_acceptLicenseCommand;
			}
			set
			{
				SetProperty(ref m_acceptLicenseCommand, value);
			}
		}

		private string m_license;

		public string License
		{
			get
			{
				return m_license;
			}
			set
			{
				SetProperty(ref m_license, value);
			}
		}
	}
}
