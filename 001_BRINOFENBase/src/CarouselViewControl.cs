using Xamarin.Forms;

namespace BRINOFEN.Base
{
	/// <summary>
	/// Carousel control that the Android pager (IViewPager) binds to.
	/// </summary>
	public class CarouselViewControl : View
	{
	}
}
