namespace FmcApp.PageModels
{
    using FmcApp.PageModels.Contacts;
    using Shared.ViewModels;

    /// <summary>
    /// Implements the FMC App contact page model
    /// </summary>
    internal class ContactPageModel : ViewModel
    {
        /// <summary>
        /// Gets or sets the contact
        /// </summary>
        public Contact Contact { get; set; }
    }
}
