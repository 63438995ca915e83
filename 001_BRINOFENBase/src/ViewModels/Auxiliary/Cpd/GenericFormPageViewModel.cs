/*
 * Backs the form pages that collect a user's answers. Initialize picks the form type and its
 * questions from the navigation parameters. TextEditorPage and SelectListPage send edited answers
 * back through OnNavigatedTo. The Save command stores the whole form as one UserContent record and
 * publishes the event that starts BaseUserDataManager's upload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Models.Content.Learning;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace BRINOFEN.Base.ViewModels.Auxiliary.Cpd
{
	/// <summary>
	/// GenericFormPage (key_form_type, optional key_article_id) and McqPage (a_id: the article's test): lists the
	/// questions, takes answers back from TextEditorPage and SelectListPage, and saves them as a new UserContent record.
	/// </summary>
	public class GenericFormPageViewModel : GenericFormListViewModel
	{
		readonly Repository _repository;
		readonly IEventAggregator _events;
		FormType _formType;
		string _articleId;
		List<FormQuestion> _questions;

		public GenericFormPageViewModel(INavigationService navigationService, Repository repository, IEventAggregator eventAggregator) : base(navigationService)
		{
			_repository = repository;
			_events = eventAggregator;
			Save = new DelegateCommand(DoSave);
			ClosePage = new DelegateCommand(NavigateBack);
		}

		public DelegateCommand Save { get; }
		public DelegateCommand ClosePage { get; }

		public List<FormQuestion> Questions
		{
			get => _questions;
			set => SetProperty(ref _questions, value);
		}

		public override void Initialize(INavigationParameters parameters)
		{
			string questionIds;
			if (parameters.ContainsKey("a_id"))
			{
				_formType = FormType.MCQ;
				_articleId = (string)parameters["a_id"];
				questionIds = _repository.GetTestForArticleId(_articleId)?.QuestionIds;
			}
			else
			{
				_formType = (FormType)parameters["key_form_type"];
				_articleId = (string)parameters[CpdOptionsPageViewModel.KEY_ARTICLE_ID];
				questionIds = _repository.GetFormForType(_formType)?.QuestionIds;
			}
			Title = _formType.ToString();
			// Ids are comma-separated: for "q1, q2,,q9" the empty entry is dropped, each id is
			// trimmed, and an id with no stored question (say q9) is skipped. A missing form or
			// test gives an empty list.
			Questions = (questionIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(id => _repository.GetQuestionForId(id.Trim())).Where(q => q != null).ToList();
			// A CPDPoints question's Options holds the points per unit.
			var cpd = CpdQuestion();
			if (cpd != null)
			{
				// The invariant culture makes "0.5" read as one half on any device locale; a
				// non-numeric Options throws here.
				CPDPointsMultiplier = float.Parse(cpd.Options, CultureInfo.InvariantCulture);
			}
		}

		// Back from TextEditorPage or SelectListPage with the answer to one question.
		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			if (parameters.ContainsKey("id") && parameters.ContainsKey("text"))
			{
				// Answers are matched by question id; an id not in the list is ignored.
				var question = Questions?.FirstOrDefault(q => q.Id == (string)parameters["id"]);
				if (question != null)
				{
					question.Text = (string)parameters["text"];
				}
			}
		}

		FormQuestion CpdQuestion() => Questions.FirstOrDefault(q => q.InputType == "CPDPoints");

		private void DoSave()
		{
			// The CPD answer is null when the form has no CPDPoints question; it is handed to the
			// base class before Points is serialized below.
			SetUnitsCountForCPD(CpdQuestion()?.Text);
			// A fresh Guid id per save; the server gives new records their ids during sync.
			_repository.SaveUserContent(new UserContent
			{
				Id = "-" + Guid.NewGuid(),
				UserId = _repository.GetCurrentUserId(),
				ArticleId = _articleId,
				ContentType = _formType.ToString(),
				UpdateDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
				Content = JsonConvert.SerializeObject(new { Points, Questions })
			});
			// The new record is sent now instead of waiting for another sync trigger.
			_events.GetEvent<UserContentChangedForceUpdateToServerEvent>().Publish();
			NavigateBack();
		}
	}
}
