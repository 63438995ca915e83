/*
 * Popup page that passes its web navigating events, with sender and arguments unchanged, to the
 * ViewReferencePopupPageViewModel set as BindingContext; any other BindingContext makes the cast
 * throw.
 */
using BRINOFEN.Base.ViewModels.Content;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Content
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ViewReferencePopupPage : PopupPage
	{
		public ViewReferencePopupPage()
		{
			InitializeComponent();
		}

		void OnNavigating(object sender, WebNavigatingEventArgs e)
		{
			((ViewReferencePopupPageViewModel)BindingContext).OnNavigatingHandler(sender, e);
		}
	}
}
