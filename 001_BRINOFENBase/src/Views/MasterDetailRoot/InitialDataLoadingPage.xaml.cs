/*
 * Content page that forwards each PositionChanged event's CurrentPosition, the index now shown, to
 * HandlePositionChanged on the InitialDataLoadingPageViewModel set as BindingContext.
 */
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.MasterDetailRoot
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InitialDataLoadingPage : ContentPage
	{
		public InitialDataLoadingPage()
		{
			InitializeComponent();
		}

		void OnPositionChanged(object sender, PositionChangedEventArgs e)
		{
			((InitialDataLoadingPageViewModel)BindingContext).HandlePositionChanged(e.CurrentPosition);
		}
	}
}
