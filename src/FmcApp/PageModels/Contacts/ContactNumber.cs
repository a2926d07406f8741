namespace FmcApp.PageModels.Contacts
{
    using System.Windows.Input;

    /// <summary>
    /// Implements a contact phone number
    /// </summary>
    internal class ContactNumber
    {
        /// <summary>
        /// Gets or sets the call number
        /// </summary>
        public string CallNumber { get; set; }

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the command
        /// </summary>
        public ICommand Command { get; set; }
    }
}
