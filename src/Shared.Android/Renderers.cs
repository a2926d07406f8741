// Registers this library's Xamarin.Forms renderers for the elements they serve.
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.NavigationPage), typeof(Shared.Views.Renderers.CustomNavigationPageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Shared.Data.PDFWebView), typeof(Shared.Utils.PDFWebViewRenderer))]
