using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using Java.Lang;

namespace Shared.Utils
{
    /// <summary>
    /// Helper class to support hiding the keyboard for the Editor and Entry controls. This is bug in Xamarin Forms itself (see https://github.com/xamarin/Xamarin.Forms/issues/4971).
    /// </summary>
    static class KeyboardUtils
    {
        public static void HideKeyboard()
        {
            if (Xamarin.Forms.Forms.Context is Activity activity &&
                activity.GetSystemService(Context.InputMethodService) is InputMethodManager inputMethodManager)
            {
                var currentFocus = activity.CurrentFocus;
                var windowToken = currentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
