/*
 * Shows a PDFWebView by loading the bundled pdf.js viewer from the app assets and passing it the
 * element's Uri as the file to open. The viewer is loaded when an element is attached and loaded
 * again whenever its Uri property changes.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Lang;
using Shared.Data;
using System;
using System.ComponentModel;
using System.Net;
using Xamarin.Forms.Platform.Android;
using PDFWebView = Shared.Data.PDFWebView;

namespace Shared.Utils
{
    class PDFWebViewRenderer : WebViewRenderer
    {
        #region Overridables / Event handlers
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            var view = (PDFWebView)e.NewElement;
            Control.Settings.AllowUniversalAccessFromFileURLs = view != null;
            if (view != null)
            {
                LoadPdf(view.Uri);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(PDFWebView.Uri)))
            {
                LoadPdf(((PDFWebView)Element).Uri);
            }
            base.OnElementPropertyChanged(sender, e);
        }
        #endregion

        #region Helpers
        private void LoadPdf(string path)
        {
            string fileQuery = !string.IsNullOrWhiteSpace(path) ? "?file=file:///" + WebUtility.UrlEncode(path) : "";
            Control.LoadUrl($"file:///android_asset/pdfjs/web/viewer.html{fileQuery}");
        }
        #endregion
    }
}
