/*
 * Renders one carousel slide at a time. It watches the view model's Items and Position and
 * replaces Slide.Content with the current item's view, and the swipe handler changes Position by
 * one.
 */
using System.ComponentModel;
using BRINOFEN.Base.ViewModels.Content;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Content
{
	/// <summary>
	/// Shows the view model's item at Position through its LoadSelf; a swipe moves one item.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MasterCarousel : ContentPage
	{
		public MasterCarousel()
		{
			InitializeComponent();
		}

		MasterCarouselViewModel ViewModel => (MasterCarouselViewModel)BindingContext;

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			ViewModel.PropertyChanged += OnViewModelChanged;
		}

		void OnViewModelChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(MasterCarouselViewModel.Items) || e.PropertyName == nameof(MasterCarouselViewModel.Position))
			{
				// An empty Items list leaves the slide empty instead of indexing out of range.
				Slide.Content = ViewModel.Position < ViewModel.Items.Count ? ViewModel.Items[ViewModel.Position].LoadSelf() : null;
			}
		}

		void OnSwiped(object sender, SwipedEventArgs e)
		{
			// A left swipe advances (position 2 to 3) and any other direction goes back; a move
			// past either end is ignored.
			var position = ViewModel.Position + (e.Direction == SwipeDirection.Left ? 1 : -1);
			if (position >= 0 && position < ViewModel.Items.Count)
			{
				ViewModel.Position = position;
			}
		}
	}
}
