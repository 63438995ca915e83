/*
 * Code-behind that sends this page's WebView navigation events to ExternalWebContentPageViewModel,
 * and opens the item the underlying carousel shows through the GoToArticle command.
 */
using System;
using BRINOFEN.Base.ViewModels.Content;
using BRINOFEN.Base.ViewModels.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Web
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExternalWebContentPage : ContentPage
	{
		public ExternalWebContentPage()
		{
			InitializeComponent();
		}

		ExternalWebContentPageViewModel ViewModel => (ExternalWebContentPageViewModel)BindingContext;

		void OnNavigating(object sender, WebNavigatingEventArgs e) => ViewModel.DoWebViewNavigating(e.Url);

		void OnNavigated(object sender, WebNavigatedEventArgs e) => ViewModel.DoWebViewNavigated();

		// The article is the one shown in the carousel beneath this page.
		void OnGoToArticle(object sender, EventArgs e)
		{
			var stack = Navigation.NavigationStack;
			// With one page on the stack, a page below bound to another type, or Position 3 of 3
			// items, the tap does nothing.
			if (stack.Count > 1 && stack[stack.Count - 2].BindingContext is MasterCarouselViewModel carousel && carousel.Position < carousel.Items.Count)
			{
				ViewModel.GoToArticle.Execute(carousel.Items[carousel.Position].Id);
			}
		}
	}
}
