// The Xamarin.Forms renderers of this library (the first commit registered none).
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.NavigationPage), typeof(Shared.Views.Renderers.CustomNavigationPageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Shared.Data.PDFWebView), typeof(Shared.Utils.PDFWebViewRenderer))]
