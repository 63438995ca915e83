/*
 * Carries the touched link's URL to the LinkClickedEvent handlers of the web views.
 */
using System;

namespace BRINOFEN.Base.CustomRenderers
{
	public class WebLinkClickedEventArgs : EventArgs
	{
		public string Link { get; set; }
	}
}
