namespace FmcApp.PageModels.Contacts
{
    using System.Collections.Generic;
    using System.Windows.Input;

    /// <summary>
    /// Implements a phone number contact
    /// </summary>
    internal class Contact
    {
        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the category
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the command
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Gets the numbers
        /// </summary>
        public List<ContactNumber> Numbers { get; } = new List<ContactNumber>();
    }
}
