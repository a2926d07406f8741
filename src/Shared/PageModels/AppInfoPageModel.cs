/*
 * Holds the license text and app version shown on an app info page, each stored through the base
 * ViewModel's SetProperty.
 */
using Shared.ViewModels;

namespace Shared.PageModels
{
	public class AppInfoPageModel : ViewModel
	{
		private string m_license;
		public string License
		{
			get { return m_license; }
			set
			{
				SetProperty(ref m_license, value);
			}
		}

		private string m_appVersion;
		public string AppVersion
		{
			get { return m_appVersion; }
			set
			{
				SetProperty(ref m_appVersion, value);
			}
		}
	}
}
