namespace FmcApp.PageModels
{
    using Shared.ViewModels;
    using System.Windows.Input;

    /// <summary>
    /// Implements the FMC App call forwarding page model
    /// </summary>
    internal class CallForwardingPageModel : ViewModel
    {
        private ICommand m_okCommand;
        private string m_targetNumber;
        private bool m_callForwarding;
        private bool m_parallelCall;
        private string m_callThroughNumber;
        private string m_callThroughPin;

        /// <summary>
        /// Gets or sets the OK (= Save) command
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return m_okCommand;
            }
            set
            {
                SetProperty(ref m_okCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the target number
        /// </summary>
        public string TargetNumber
        {
            get
            {
                return m_targetNumber;
            }
            set
            {
                SetProperty(ref m_targetNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the call forwarding flag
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
        /// Gets or sets the parallel call flag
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
        /// Gets or sets the call through number
        /// </summary>
        public string CallThroughNumber
        {
            get
            {
                return m_callThroughNumber;
            }
            set
            {
                SetProperty(ref m_callThroughNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets the call through pin
        /// </summary>
        public string Pin
        {
            get
            {
                return m_callThroughPin;
            }
            set
            {
                SetProperty(ref m_callThroughPin, value);
            }
        }
    }
}
