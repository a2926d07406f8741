using Android.App;
using Android.Graphics;
using Android.Support.V7.View.Menu;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using ActionMenuView = Android.Support.V7.Widget.ActionMenuView;

namespace Shared.Views.Renderers
{
    /// <summary>
    /// Needed only to adjust the font of the navigation bar title
    /// </summary>
    class CustomNavigationPageRenderer : NavigationPageRenderer
    {
        private Toolbar m_toolbar;
        private ActionMenuView m_actionMenuView;

        public override void OnViewAdded(Android.Views.View child)
        {
            base.OnViewAdded(child);

            if (child is Toolbar toolbar)
            {
                m_toolbar = toolbar;
                m_toolbar.ChildViewAdded += Toolbar_ChildViewAdded;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_toolbar != null)
                    m_toolbar.ChildViewAdded -= Toolbar_ChildViewAdded;
                if (m_actionMenuView != null)
                    m_actionMenuView.ChildViewAdded -= ActionMenuView_ChildViewAdded;
            }
            base.Dispose(disposing);
        }

        private void Toolbar_ChildViewAdded(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            // OK. This is really hackish, but currently it seems to be the only approach to change the
            // font of the title text. A much more sleek approach would be to adjust the default style of
            // the toolbar TextView, but that way all actions would also use the custom font it seems.
            if (e.Child is TextView tv)
            {
                tv.Typeface = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.ApplicationContext.Assets, StyleManager.ThemeTitleFontFamily);
            }
            else if (e.Child is AppCompatTextView atv)
            {
                atv.Typeface = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.ApplicationContext.Assets, StyleManager.ThemeTitleFontFamily);
            }
            else if (e.Child is ActionMenuView av)
            {
                m_actionMenuView = av;
                m_actionMenuView.ChildViewAdded += ActionMenuView_ChildViewAdded;
            }
        }

        private void ActionMenuView_ChildViewAdded(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            if (e.Child is ActionMenuItemView item)
            {
                item.Typeface = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.ApplicationContext.Assets, StyleManager.ThemeTitleFontFamily);
            }
        }
    }
}
