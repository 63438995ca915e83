using System;
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	/// <summary>
	/// Shows the local PDF at Uri; its platform renderer raises LinkClickedEvent for a link touched in it.
	/// </summary>
	public class MXCustomPdfWebView : View
	{
		public static readonly BindableProperty UriProperty =
			BindableProperty.Create(nameof(Uri), typeof(string), typeof(MXCustomPdfWebView));

		public string Uri
		{
			get => (string)GetValue(UriProperty);
			set => SetValue(UriProperty, value);
		}

		public event Action<WebLinkClickedEventArgs> LinkClickedEvent;

		public void SendLinkClicked(string url)
		{
			LinkClickedEvent?.Invoke(new WebLinkClickedEventArgs { Link = url });
		}
	}
}
