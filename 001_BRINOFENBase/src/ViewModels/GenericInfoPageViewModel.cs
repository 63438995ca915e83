/*
 * Shows a message page whose title, text and optional actions all come from navigation parameters.
 * Initialize copies them into bindable properties. The OpenAction command receives an action's
 * parameter string and either opens it in ExternalWebContentPage or hands a mailto link to the
 * platform, and ClosePage navigates back.
 */
using System;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels
{
	/// <summary>
	/// A message (key_title, key_message) with up to two actions; an action opens its parameter: a
	/// web address as a web page, an e-mail address (with or without "mailto:") in the mail app.
	/// </summary>
	public class GenericInfoPageViewModel : BaseViewModel
	{
		string _message, _primaryActionTitle, _primaryActionParameter, _secondaryActionTitle, _secondaryActionParameter;
		bool _hasPrimaryAction, _hasSecondaryAction;

		public string Message { get => _message; set => SetProperty(ref _message, value); }
		public bool HasPrimaryAction { get => _hasPrimaryAction; set => SetProperty(ref _hasPrimaryAction, value); }
		public string PrimaryActionTitle { get => _primaryActionTitle; set => SetProperty(ref _primaryActionTitle, value); }
		public string PrimaryActionParameter { get => _primaryActionParameter; set => SetProperty(ref _primaryActionParameter, value); }
		public bool HasSecondaryAction { get => _hasSecondaryAction; set => SetProperty(ref _hasSecondaryAction, value); }
		public string SecondaryActionTitle { get => _secondaryActionTitle; set => SetProperty(ref _secondaryActionTitle, value); }
		public string SecondaryActionParameter { get => _secondaryActionParameter; set => SetProperty(ref _secondaryActionParameter, value); }

		public DelegateCommand<string> OpenAction { get; }
		public DelegateCommand ClosePage { get; }

		public GenericInfoPageViewModel(INavigationService navigationService) : base(navigationService)
		{
			OpenAction = new DelegateCommand<string>(DoOpenAction);
			ClosePage = new DelegateCommand(NavigateBack);
		}

		public override void Initialize(INavigationParameters parameters)
		{
			Title = (string)parameters["key_title"];
			Message = (string)parameters["key_message"];
			// The "is true" pattern makes a null or non-bool value count as false, where a cast
			// would throw.
			HasPrimaryAction = parameters["HasPrimaryAction"] is true;
			PrimaryActionTitle = (string)parameters["PrimaryActionTitle"];
			PrimaryActionParameter = (string)parameters["PrimaryActionParameter"];
			HasSecondaryAction = parameters["HasSecondaryAction"] is true;
			SecondaryActionTitle = (string)parameters["SecondaryActionTitle"];
			SecondaryActionParameter = (string)parameters["SecondaryActionParameter"];
		}

		async void DoOpenAction(string parameter)
		{
			// Anything not starting with "http" is treated as an e-mail address: a bare address
			// gets "mailto:" in front, one already starting with "mailto:" is used unchanged.
			if (!parameter.StartsWith("http"))
			{
				Device.OpenUri(new Uri(parameter.StartsWith("mailto:") ? parameter : "mailto:" + parameter));
				return;
			}
			// Web addresses stay inside the app, passed under the "url" key.
			await _navigationService.NavigateAsync("ExternalWebContentPage", new NavigationParameters { { "url", parameter } });
		}
	}
}
