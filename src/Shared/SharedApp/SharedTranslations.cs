/*
 * Exposes localized UI strings through static properties that each forward to the member of the
 * same name on an IMapping implementation held in Mapping. Callers read SharedTranslations.X, and
 * the value comes from whichever mapping is assigned at that moment, so Mapping must be set before
 * the first read.
 */
namespace Shared
{
    /// <summary>
    /// The class is not static but serves only as a holder for the nested interface and static
    /// members, and no instance state is read anywhere.
    /// </summary>
    public class SharedTranslations
    {
        /// <summary> A localization interface. </summary>
        public interface IMapping
        {
            /// <summary>
            /// Each member supplies one display string, and the static properties below forward to
            /// these by matching name, so a member added here can be read through the static layer
            /// only once a matching static property is added.
            /// </summary>
            string AppInfoTitle { get; }
            string AppInfoAppVersion { get; }
            string AppTitleFull { get; }
            string ContactTypeBusiness { get; }
            string ContactTypePrivate { get; }
            string ContactTypeMobile { get; }
            string ContactTypeFaxBusiness { get; }
            string ContactTypeFaxPrivate { get; }
            string FmcDialerWarningFMCFailed { get; }
            string FmcDialerWarningDialerFailed { get; }
            string FmcDialerCallTitle { get; }
            string FmcDialerFmcCall { get; }
            string FmcDialerMobileCall { get; }
            string GeneralWarning { get; }
            string GeneralOK { get; }
            string GeneralCancel { get; }
            string GeneralUnknown { get; }
            string MenuTitle { get; }
            string GeneralEnabled { get; }
            string GeneralDisabled { get; }
            string PhoneBookTitleSurname { get; }
            string PhoneBookTitleGivenName { get; }
            string PhoneBookTitleCompany { get; }
            string PhoneBookNoNumbers { get; }
            string WarningLowFirmware { get; }
        }

        /// <summary>
        /// Public get and set with no null check: every static property dereferences it, so reading
        /// any of them while it is null throws NullReferenceException. Reassigning it changes all
        /// later reads, because no value is cached.
        /// </summary>
        public static IMapping Mapping { get; set; }
        // Static localization layer.
        public static string AppTitleFull => Mapping.AppTitleFull;
        public static string AppInfoTitle => Mapping.AppInfoTitle;
        public static string AppInfoAppVersion => Mapping.AppInfoAppVersion;
        public static string ContactTypeBusiness => Mapping.ContactTypeBusiness;
        public static string ContactTypePrivate => Mapping.ContactTypePrivate;
        public static string ContactTypeMobile => Mapping.ContactTypeMobile;
        public static string ContactTypeFaxBusiness => Mapping.ContactTypeFaxBusiness;
        public static string ContactTypeFaxPrivate => Mapping.ContactTypeFaxPrivate;
        public static string FmcDialerWarningFMCFailed => Mapping.FmcDialerWarningFMCFailed;
        public static string FmcDialerWarningDialerFailed => Mapping.FmcDialerWarningDialerFailed;
        public static string FmcDialerCallTitle => Mapping.FmcDialerCallTitle;
        public static string FmcDialerFmcCall => Mapping.FmcDialerFmcCall;
        public static string FmcDialerMobileCall => Mapping.FmcDialerMobileCall;
        public static string GeneralWarning => Mapping.GeneralWarning;
        public static string GeneralOK => Mapping.GeneralOK;
        public static string GeneralCancel => Mapping.GeneralCancel;
        public static string GeneralUnknown => Mapping.GeneralUnknown;
        public static string MenuTitle => Mapping.MenuTitle;
        public static string GeneralEnabled => Mapping.GeneralEnabled;
        public static string GeneralDisabled => Mapping.GeneralDisabled;
        /// <summary>
        /// The phone book column titles are passed through unchanged, with no fallback when the
        /// mapping returns null or an empty string.
        /// </summary>
        public static string PhoneBookTitleSurname => Mapping.PhoneBookTitleSurname;
        public static string PhoneBookTitleGivenName => Mapping.PhoneBookTitleGivenName;
        public static string PhoneBookTitleCompany => Mapping.PhoneBookTitleCompany;
        public static string PhoneBookNoNumbers => Mapping.PhoneBookNoNumbers;
        public static string WarningLowFirmware => Mapping.WarningLowFirmware;
    }
}
