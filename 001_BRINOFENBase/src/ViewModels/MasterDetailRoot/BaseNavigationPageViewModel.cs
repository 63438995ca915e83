/*
 * Adds nothing of its own; it only passes the navigation service to BaseViewModel.
 */
using Prism.Navigation;

namespace BRINOFEN.Base.ViewModels.MasterDetailRoot
{
	public class BaseNavigationPageViewModel : BaseViewModel
	{
		public BaseNavigationPageViewModel(INavigationService navigationService)
			: base(navigationService)
		{
		}
	}
}
