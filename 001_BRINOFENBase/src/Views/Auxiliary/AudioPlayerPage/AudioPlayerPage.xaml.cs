/*
 * Compiled XAML page with no code of its own beyond loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Auxiliary.AudioPlayerPage
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AudioPlayerPage : ContentPage
	{
		public AudioPlayerPage()
		{
			InitializeComponent();
		}
	}
}
