using Xamarin.Forms;

namespace Shared.Data
{
	/// <summary>
	/// A web view that shows the local PDF file at <see cref="Uri"/> (the platform renderer loads it into a PDF viewer).
	/// </summary>
	public class PDFWebView : WebView
	{
		public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(PDFWebView));

		/// <summary>
		/// The URI of the PDF file to show.
		/// </summary>
		public string Uri
		{
			get => (string)GetValue(UriProperty);
			set => SetValue(UriProperty, value);
		}
	}
}
