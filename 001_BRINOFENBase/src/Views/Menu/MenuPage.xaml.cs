/*
 * Menu page that hands each tapped list item, cast to Structure, to the view model's OpenNode
 * command without first checking CanExecute.
 */
using BRINOFEN.Base.Models.Structure;
using BRINOFEN.Base.ViewModels.Menu;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Menu
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPage : ContentPage
	{
		public MenuPage()
		{
			InitializeComponent();
		}

		void OnNodeTapped(object sender, ItemTappedEventArgs e)
		{
			((MenuPageViewModel)BindingContext).OpenNode.Execute((Structure)e.Item);
		}
	}
}
