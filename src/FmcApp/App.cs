/*
 * Starts the Xamarin.Forms app. The constructor routes the shared library's strings to this app's
 * Translations and wraps the stored properties so that each save is persisted. It then hands
 * MainController the properties, a getter and setter for MainPage, the contact picker and the
 * dialer, shows the controller's page and passes on the call request that opened the app. Later
 * resumes and call requests go to the same controller. SharedTranslationsMapping is the single
 * object that answers the shared library's text lookups, mostly from the same-named resource and
 * some from resources with other names.
 */
using Shared;
using System;
using Shared.Utils;
using FmcApp.Data;
using Xamarin.Forms;
using Shared.Data;
using FmcApp.Controllers;

namespace FmcApp
{
	public class App : SharedApp
	{
        /// <summary>
        /// Owns the pages and flows; resumes and call requests are forwarded to it.
        /// </summary>
        readonly MainController m_controller;

        /// <summary>
        /// Hides the base Properties dictionary behind a typed wrapper over it.
        /// </summary>
        public AppProperties Properties { get; }

		public App(
			IContactPhonePicker contactPhonePicker,
			Func<string, bool> phoneDialer,
            Optional<string> callRequest,
            string version
		) : base(typeof(Translations), Translations.ResourceManager, version)
		{
            // to avoid having static things in a library which must not be unit tested
            SharedTranslations.Mapping = SharedTranslationsMapping.Instance; 


            // Created before the controller, which receives it; each Saved event persists the
            // store through SavePropertiesAsync without awaiting it.
            Properties = new AppProperties(base.Properties);
            Properties.Saved += properties => SavePropertiesAsync();

            // The controller reads and replaces MainPage through these two delegates rather than
            // through the app.
            m_controller = new MainController(
                Properties,
                () => MainPage,
                (page => MainPage = page),
                contactPhonePicker,
                phoneDialer                
            );
            m_controller.Show();
            // Runs after Show, so the controller already has its page when the request arrives.
            OnCallRequest(callRequest);
        }

		protected override void OnResume()
		{
            base.OnResume();
            // The controller is told only after the base class has handled the resume.
            m_controller.Resume();
		}

        public override void OnCallRequest(Optional<string> callRequest)
        {
            // Replaces the controller's current request with this one.
            m_controller.CallRequest = callRequest;
        }

    }

    /// <summary>
    /// A single instance (the constructor is private), assigned to SharedTranslations.Mapping
    /// before anything else in App runs.
    /// </summary>
    public class SharedTranslationsMapping : SharedTranslations.IMapping
    {
        public static SharedTranslationsMapping Instance { get; } = new SharedTranslationsMapping();

        private SharedTranslationsMapping()
        {
        }

        public string AppInfoTitle
        {
            get
            {
                return Translations.AppInfoTitle;
            }
        }

        public string AppInfoAppVersion
        {
            get
            {
                // Keeps the text before the first {0}, trimmed: "Version {0}" gives "Version".
                // Without a placeholder, the whole text is returned, trimmed.
                return Translations.AppInfoAppVersion.Split(new[] { "{0}" }, StringSplitOptions.None)[0].Trim();
            }
        }

        public string AppTitleFull
        {
            get
            {
                return Translations.AppTitleFull;
            }
        }

        public string ContactTypeBusiness
        {
            get
            {
                return Translations.ContactTypeBusiness;
            }
        }

        public string ContactTypePrivate
        {
            get
            {
                return Translations.ContactTypePrivate;
            }
        }

        public string ContactTypeMobile
        {
            get
            {
                return Translations.ContactTypeMobile;
            }
        }

        public string ContactTypeFaxBusiness
        {
            get
            {
                return Translations.ContactTypeFaxBusiness;
            }
        }

        public string ContactTypeFaxPrivate
        {
            get
            {
                return Translations.ContactTypeFaxPrivate;
            }
        }

        /// <summary>
        /// The FMC dialer's texts come from resources with other names: the fixed-line failure
        /// here, then the general call failure and the contact call texts below.
        /// </summary>
        public string FmcDialerWarningFMCFailed
        {
            get
            {
                return Translations.WarningCallFixedLineFailed;
            }
        }

        public string FmcDialerWarningDialerFailed
        {
            get
            {
                return Translations.WarningCallFailed;
            }
        }

        public string FmcDialerCallTitle
        {
            get
            {
                return Translations.ContactCallTitle;
            }
        }

        public string FmcDialerFmcCall
        {
            get
            {
                return Translations.ContactCallFixedLine;
            }
        }

        public string FmcDialerMobileCall
        {
            get
            {
                return Translations.ContactCallMobile;
            }
        }

        public string GeneralWarning
        {
            get
            {
                return Translations.GeneralWarning;
            }
        }

        public string GeneralOK
        {
            get
            {
                return Translations.GeneralOK;
            }
        }

        public string GeneralCancel
        {
            get
            {
                return Translations.GeneralCancel;
            }
        }

        public string GeneralEnabled
        {
            get
            {
                return Translations.GeneralEnabled;
            }
        }

        public string GeneralDisabled
        {
            get
            {
                return Translations.GeneralDisabled;
            }
        }

        public string GeneralUnknown
        {
            get
            {
                return Translations.GeneralUnknown;
            }
        }

        public string MenuTitle
        {
            get
            {
                return Translations.MenuTitle;
            }
        }

        public string CallForwardingTitle
        {
            get
            {
                return Translations.CallForwardingTitle;
            }
        }

        public string PhoneBookTitleSurname
        {
            get
            {
                return Translations.PhoneBookTitleSurname;
            }
        }

        public string PhoneBookTitleGivenName
        {
            get
            {
                return Translations.PhoneBookTitleGivenName;
            }
        }

        public string PhoneBookTitleCompany
        {
            get
            {
                return Translations.PhoneBookTitleCompany;
            }
        }

        public string PhoneBookNoNumbers
        {
            get
            {
                return Translations.PhoneBookNoNumbers;
            }
        }

        public string WarningLowFirmware
        {
            get
            {
                return Translations.WarningLowFirmware;
            }
        }

    }
}
