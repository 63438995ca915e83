/*
 * Edits one answer's text and returns it to the previous page as the "id" and "text" navigation
 * parameters, which GenericFormPageViewModel.OnNavigatedTo matches to its question.
 */
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Auxiliary.Cpd
{
	/// <summary>
	/// Edits one answer (id, text) and hands it back to the form page; leaving clears "textEditorOpen".
	/// </summary>
	public class TextEditorPageViewModel : BaseViewModel
	{
		string _id;
		string _text;

		public TextEditorPageViewModel(INavigationService navigationService) : base(navigationService)
		{
			Done = new DelegateCommand(DoDone);
		}

		public DelegateCommand Done { get; }

		public string Text
		{
			get => _text;
			set => SetProperty(ref _text, value);
		}

		public override void Initialize(INavigationParameters parameters)
		{
			_id = (string)parameters["id"];
			Text = (string)parameters["text"];
		}

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			// Cleared on every departure, whether through Done or the back button.
			Application.Current.Properties["textEditorOpen"] = false;
		}

		protected async void DoDone()
		{
			// The id received in Initialize goes back, so the form page updates the right
			// question.
			await _navigationService.GoBackAsync(new NavigationParameters { { "id", _id }, { "text", Text } });
		}
	}
}
