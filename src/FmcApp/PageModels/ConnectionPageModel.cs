namespace FmcApp.PageModels
{
    using Shared.ViewModels;
    using System.Windows.Input;
    /// <summary>
    /// Implements the FMC App connection page model
    /// </summary>
    internal class ConnectionPageModel : ViewModel
    {
        private ICommand m_connectCommand;
        private ICommand m_pbxFinderCommand;
        private string m_host;
        private string m_port;
        private bool m_pbxFound;
        private bool m_connecting;

        /// <summary>
        /// Gets or sets the connect command
        /// </summary>
        public ICommand ConnectCommand
        {
            get
            {
                return m_connectCommand;
            }
            set
            {
                SetProperty(ref m_connectCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the PBX finder command
        /// </summary>
        public ICommand PbxFinderCommand
        {
            get
            {
                return m_pbxFinderCommand;
            }
            set
            {
                SetProperty(ref m_pbxFinderCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the PBX host
        /// </summary>
        public string Host
        {
            get
            {
                return m_host;
            }
            set
            {
                SetProperty(ref m_host, value);
            }
        }

        /// <summary>
        /// Gets or sets the PBX port
        /// </summary>
        public string Port
        {
            get
            {
                return m_port;
            }
            set
            {
                SetProperty(ref m_port, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a PBX has been found
        /// </summary>
        public bool PbxFound
        {
            get
            {
                return m_pbxFound;
            }
            set
            {
                SetProperty(ref m_pbxFound, value);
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
