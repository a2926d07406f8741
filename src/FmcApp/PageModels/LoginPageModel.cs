namespace FmcApp.PageModels
{
    using Shared.ViewModels;
    using System.Windows.Input;

    /// <summary>
    /// Implements the FMC App login page model
    /// </summary>
    internal class LoginPageModel : ViewModel
    {
        private ICommand m_loginCommand;
        private string m_pbxName;
        private string m_username;
        private string m_password;
        private bool m_saveCredentials;
        private bool m_connecting;

        /// <summary>
        /// Gets or sets the login command
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                return m_loginCommand;
            }
            set
            {
                SetProperty(ref m_loginCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the PBX system name
        /// </summary>
        public string PbxName
        {
            get
            {
                return m_pbxName;
            }
            set
            {
                SetProperty(ref m_pbxName, value);
            }
        }

        /// <summary>
        /// Gets or sets the user name
        /// </summary>
        public string Username
        {
            get
            {
                return m_username;
            }
            set
            {
                SetProperty(ref m_username, value);
            }
        }

        /// <summary>
        /// Gets or sets the password
        /// </summary>
        public string Password
        {
            get
            {
                return m_password;
            }
            set
            {
                SetProperty(ref m_password, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the secure credentials should be saved or not
        /// </summary>
        public bool SaveCredentials
        {
            get
            {
                return m_saveCredentials;
            }
            set
            {
                SetProperty(ref m_saveCredentials, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether connecting is in progress
        /// </summary>
        public bool Connecting
        {
            get
            {
                return m_connecting;
            }
            set
            {
                SetProperty(ref m_connecting, value);
            }
        }
    }
}
