/*
 * Compiled XAML page; its code-behind only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Content
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageGalleryPage : ContentPage
	{
		public ImageGalleryPage()
		{
			InitializeComponent();
		}
	}
}
