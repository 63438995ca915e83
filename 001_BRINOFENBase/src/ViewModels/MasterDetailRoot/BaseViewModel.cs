/*
 * Common base for the page view models. It keeps the Prism navigation service, a bindable Title
 * that starts empty, and a NavigateCommand that passes its string to NavigateAsync. The navigation
 * and initialize hooks are empty virtual methods for subclasses to override.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace BRINOFEN.Base.ViewModels.MasterDetailRoot
{
	public class BaseViewModel : BindableBase, INavigationAware, INavigatedAware, IInitialize
	{
		protected readonly INavigationService _navigationService;

		public DelegateCommand<string> NavigateCommand { get; set; }

		string _title;
		public string Title
		{
			get { return _title; }
			set { SetProperty(ref _title, value); }
		}

		public BaseViewModel(INavigationService navigationService)
		{
			_navigationService = navigationService;
			NavigateCommand = new DelegateCommand<string>(Navigate);
			Title = string.Empty;
		}

		public async void Navigate(string name)
		{
			await _navigationService.NavigateAsync(name);
		}

		public async void NavigateBack()
		{
			await _navigationService.GoBackAsync();
		}

		public virtual void OnNavigatedFrom(INavigationParameters parameters)
		{}

		public virtual void OnNavigatedTo(INavigationParameters parameters)
		{}

		public virtual void Initialize(INavigationParameters parameters)
		{}
	}
}
