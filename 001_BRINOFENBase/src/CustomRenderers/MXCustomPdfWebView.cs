using System;
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	/// <summary>
	/// Shows the local PDF at Uri; LinkClickedEvent is for a platform renderer to raise (003 has none).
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
	}
}
