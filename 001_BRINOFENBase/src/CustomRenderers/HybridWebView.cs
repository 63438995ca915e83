using System;
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	/// <summary>
	/// Web view that loads Uri and reports the loaded page's HTML through SourceReceived.
	/// </summary>
	public class HybridWebView : View
	{
		public static readonly BindableProperty UriProperty =
			BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView));

		public string Uri
		{
			get => (string)GetValue(UriProperty);
			set => SetValue(UriProperty, value);
		}

		public event Action<string> SourceReceived;

		public void Cleanup()
		{
			SourceReceived = null;
		}

		public void SendSourceReceived(string html)
		{
			SourceReceived?.Invoke(html);
		}
	}
}
