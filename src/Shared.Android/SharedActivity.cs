/*
 * Base Forms activity that a subclass completes by supplying the app through CreateApp. It records
 * a tel: number from a dial or call intent as CallRequest, both at launch and for later intents,
 * and forwards later ones straight to the app. It also provides a contact-number picker and a
 * dialer delegate, and it routes activity results to the picker.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Net;
using Shared.Data;
using Shared.Utils;
using Shared.Views.Renderers;
using Xamarin.Forms.Platform.Android;

namespace Shared
{
    public abstract class SharedActivity<T> : FormsAppCompatActivity
        where T : SharedApp
    {
        #region Constants
        /// <summary>
        /// The two request codes must differ so permission results are not mistaken for picker
        /// results.
        /// </summary>
        private readonly static int pickContactPhoneRequestCode = 1;
        private readonly static int requestCallPhonePermissionRequestCode = 2;
        /// <summary>
        /// Packages in this set are filtered out of the call chooser.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<string> m_ignoredDialPackageNames = new System.Collections.Generic.HashSet<string>
        {
            "de.evlador.fmcapp",
            "com.drabeno.fmcapp",
            "de.evlador.pbxcontrol2",
            "com.drabeno.pbxcontrol2"
        };
        #endregion

        public SharedActivity(int tabLayoutResource, int toolbarResource)
        {
            ContactPhonePicker = new ContactPhonePicker(this, pickContactPhoneRequestCode);
            // Callers reach DialPhone only through this delegate.
            PhoneDialer = DialPhone;

            TabLayoutResource = tabLayoutResource;
            ToolbarResource = toolbarResource;
        }

        #region Methods
        protected abstract T CreateApp();

        /// <summary>
        /// Returns false without dialing when the call permission is missing; the permission
        /// request is then started and the caller has to retry after it is granted.
        /// </summary>
        private bool DialPhone(string number)
        {
            CheckSelfPermission(Android.Manifest.Permission.CallPhone);
            if (CheckSelfPermission(Android.Manifest.Permission.CallPhone) != Permission.Granted)
            {
               // need to request permission
               RequestPermissions(new string[] { Android.Manifest.Permission.CallPhone }, requestCallPhonePermissionRequestCode);
                    return false;
            }
            string normalizedNumber = CallNumber.Normalize(number);

            // URLEncoder applies form encoding, so a leading plus is escaped, e.g. "+4930" becomes
            // "tel:%2B4930".
            Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + URLEncoder.Encode(normalizedNumber, "UTF-8"));
            // A null intent means no eligible app remains after filtering, so nothing is started.
            Intent intent = IntentChooser.CreateFilteredIntent(new Intent(Intent.ActionCall, uri), PackageManager, info => !m_ignoredDialPackageNames.Contains(info.PackageName));
            if (intent != null)
            {
                StartActivity(intent);
                return true;
            }
            return false;
        }
        #endregion

        #region Properties
        protected T App { get; private set; }
        protected Optional<string> CallRequest { get; private set; }
        protected ContactPhonePicker ContactPhonePicker { get; }
        protected System.Func<string, bool> PhoneDialer { get; }
        #endregion

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            var action = intent.Action;
            if (action == Intent.ActionDial || action == Intent.ActionCall)
            {
                if (string.Equals(intent.Scheme, "tel"))
                {
                    // SchemeSpecificPart is the text after "tel:". App can still be null when no
                    // app has been loaded yet.
                    CallRequest = intent.Data?.SchemeSpecificPart;
                    App?.OnCallRequest(CallRequest);
                }
                else
                {
                    // A dial or call intent with a scheme other than tel clears any earlier
                    // request.
                    CallRequest = default(Optional<string>);
                }
            }
            else
            {
                CallRequest = default(Optional<string>);
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // CallRequest is set from the launch intent before the app is created.
            var action = this.Intent.Action;
            if (action == Intent.ActionDial || action == Intent.ActionCall)
            {
                if (string.Equals(this.Intent.Scheme, "tel"))
                    CallRequest = this.Intent.Data?.SchemeSpecificPart;
                else
                    CallRequest = default(Optional<string>);
            }
            else
            {
                CallRequest = default(Optional<string>);
            }

            // Forms must be initialized before the app is created and loaded.
            Xamarin.Forms.Forms.Init(this, savedInstanceState, this.GetType().Assembly);
            App = CreateApp();
            LoadApplication(App);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent intent)
        {
            if (requestCode != requestCallPhonePermissionRequestCode)
            {
                // Block calling onActivityResult for this requesCode. However, it should work for all others
                ContactPhonePicker.OnResult(requestCode, resultCode, intent);
            }
            // The base handler runs for every request code, including the permission code.
            base.OnActivityResult(requestCode, resultCode, intent);
        }
    }
}
