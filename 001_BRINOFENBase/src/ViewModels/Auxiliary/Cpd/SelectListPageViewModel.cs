/*
 * Extends the text editor so the answer is picked from a list. Initialize reads the question's
 * options, and Select stores the chosen one as Text and then returns through the editor's Done
 * path with the same "id" and "text" parameters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;

namespace BRINOFEN.Base.ViewModels.Auxiliary.Cpd
{
	/// <summary>
	/// Picks one of a question's options (its Options column: a JSON list of strings) as the answer.
	/// </summary>
	public class SelectListPageViewModel : TextEditorPageViewModel
	{
		readonly Repository _repository;
		List<string> _options;

		public SelectListPageViewModel(INavigationService navigationService, Repository repository) : base(navigationService)
		{
			_repository = repository;
			Select = new DelegateCommand<string>(DoSelect);
		}

		public DelegateCommand<string> Select { get; }

		public List<string> Options
		{
			get => _options;
			set => SetProperty(ref _options, value);
		}

		public override void Initialize(INavigationParameters parameters)
		{
			base.Initialize(parameters);
			// The base call sets the id that DoDone sends back.
			Options = JsonConvert.DeserializeObject<List<string>>(_repository.GetFormSelectListOptionsForId((string)parameters["id"]));
		}

		private void DoSelect(string option)
		{
			Text = option;
			DoDone();
		}
	}
}
