namespace FmcApp.PageModels
{
    using Shared.ViewModels;
    using System.Windows.Input;

    /// <summary>
    /// Implements the FMC App main page model
    /// </summary>
    internal class MainPageModel : ViewModel
    {
        private ICommand m_callForwardingCommand;
        private ICommand m_synchronizeCommand;
        private ICommand m_logoutCommand;
        private ICommand m_resetAppCommand;
        private ICommand m_appInfoCommand;

        private ICommand m_systemContactsCommand;
        private ICommand m_phoneContactsCommand;
        private ICommand m_dialCommand;

        private string m_username;

        private bool m_callForwarding;
        private string m_callForwardingNumber;

        private bool m_parallelCall;
        private string m_parallelCallNumber;

        private bool? m_connected;
        private bool m_pendingChanges;

        /// <summary>
        /// Gets or sets the command for managing call forwarding
        /// </summary>
        public ICommand CallForwardingCommand
        {
            get
            {
                return m_callForwardingCommand;
            }
            set
            {
                SetProperty(ref m_callForwardingCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the synchronize command
        /// </summary>
        public ICommand SynchronizeCommand
        {
            get
            {
                return m_synchronizeCommand;
            }
            set
            {
                SetProperty(ref m_synchronizeCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the logout command
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                return m_logoutCommand;
            }
            set
            {
                SetProperty(ref m_logoutCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the reset app command
        /// </summary>
        public ICommand ResetAppCommand
        {
            get
            {
                return m_resetAppCommand;
            }
            set
            {
                SetProperty(ref m_resetAppCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the app info command
        /// </summary>
        public ICommand AppInfoCommand
        {
            get
            {
                return m_appInfoCommand;
            }
            set
            {
                SetProperty(ref m_appInfoCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the system contacts command
        /// </summary>
        public ICommand SystemContactsCommand
        {
            get
            {
                return m_systemContactsCommand;
            }
            set
            {
                SetProperty(ref m_systemContactsCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the phone contacts command
        /// </summary>
        public ICommand PhoneContactsCommand
        {
            get
            {
                return m_phoneContactsCommand;
            }
            set
            {
                SetProperty(ref m_phoneContactsCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the dial command
        /// </summary>
        public ICommand DialCommand
        {
            get
            {
                return m_dialCommand;
            }
            set
            {
                SetProperty(ref m_dialCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the PBX client user name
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
        /// Gets or sets a value indicating if call forwarding is enabled
        /// </summary>
        public bool CallForwarding
        {
            get
            {
                return m_callForwarding;
            }
            set
            {
                SetProperty(ref m_callForwarding, value);
            }
        }

        /// <summary>
        /// Gets or sets the target number
        /// </summary>
        public string CallForwardingNumber
        {
            get
            {
                return m_callForwardingNumber;
            }
            set
            {
                SetProperty(ref m_callForwardingNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if parallel call is enabled
        /// </summary>
        public bool ParallelCall
        {
            get
            {
                return m_parallelCall;
            }
            set
            {
                SetProperty(ref m_parallelCall, value);
            }
        }

        /// <summary>
        /// Gets or sets the target number
        /// </summary>
        public string ParallelCallNumber
        {
            get
            {
                return m_parallelCallNumber;
            }
            set
            {
                SetProperty(ref m_parallelCallNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the app is connected or not
        /// </summary>
        public bool? Connected
        {
            get
            {
                return m_connected;
            }
            set
            {
                SetProperty(ref m_connected, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether there are pending changes or not
        /// </summary>
        public bool PendingChanges
        {
            get
            {
                return m_pendingChanges;
            }
            set
            {
                SetProperty(ref m_pendingChanges, value);
            }
        }
    }
}
