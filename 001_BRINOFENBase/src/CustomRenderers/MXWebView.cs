using System;
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	/// <summary>
	/// Web view whose renderer reports clicks on special links (when OverrideUrls is set) through LinkClickedEvent.
	/// </summary>
	public class MXWebView : WebView
	{
		Action<bool> _showCustomNavBar;

		public bool OverrideUrls { get; set; }

		public event Action<WebLinkClickedEventArgs> LinkClickedEvent;

		public void RegisterAction(Action<bool> showCustomNavBar)
		{
			_showCustomNavBar = showCustomNavBar;
		}

		public void SendLinkClicked(string url)
		{
			LinkClickedEvent?.Invoke(new WebLinkClickedEventArgs { Link = url });
		}
	}
}
