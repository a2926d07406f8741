/*
 * Android launcher activity, also started by tel: dial and call intents; it is single-top and not
 * restarted on rotation or resize. It builds App from the base activity's picker, dialer and call
 * request and the app version.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Shared;
using Shared.Data;

namespace FmcApp.Droid
{
    [Activity(Label = "TAPI Mobile", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [IntentFilter(new[] { Intent.ActionDial, Intent.ActionCall }, Categories = new[] { Intent.CategoryDefault }, DataScheme = "tel")]
    public class MainActivity : SharedActivity<App>
    {
        public MainActivity() : base(Resource.Layout.tabbar, Resource.Layout.toolbar)
        {
        }

        protected override App CreateApp()
        {
            return new App(ContactPhonePicker, PhoneDialer, CallRequest, AppVersion.GetCurrent(this));
        }
    }
}
