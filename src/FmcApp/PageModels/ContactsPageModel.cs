namespace FmcApp.PageModels
{
    using Contacts;
    using Shared.ViewModels;
    using System.Collections.Generic;

    /// <summary>
    /// Implements the FMC App contacts page model
    /// </summary>
    internal class ContactsPageModel : ViewModel
    {
        /// <summary>
        /// Gets the contacts
        /// </summary>
        public List<Contact> Contacts { get; } = new List<Contact>();
    }
}
