/*
 * Shows a popup of ways to log learning against an article. OnNavigatedTo must run first: it reads
 * the article id from the navigation parameters and decides whether the MCQ option is offered.
 * Four commands go through OpenFormForType, which clears the popup stack and then opens
 * GenericFormPage with a form type and the id. The MCQ command opens McqPage first and clears the
 * popups afterwards. Cancel only clears the popups. If no id was passed, ArticleId stays null and
 * forms open without one.
 */
using BRINOFEN.Base.Messages;
using BRINOFEN.Base.Models.Content.Learning;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Plugin.Popups;
using System;

namespace BRINOFEN.Base.ViewModels.Auxiliary.Cpd
{
    public class CpdOptionsPageViewModel : BaseViewModel
    {
        #region Pagination and Parameters

        public const string PAGE_NAME = "CpdOptionsPage";
        /// <summary>
        /// The same key is read from the incoming parameters and written into the parameters passed
        /// on to GenericFormPage.
        /// </summary>
        public const string KEY_ARTICLE_ID = "key_article_id";

        private readonly Repository contentRepository;

        public DelegateCommand  Cancel { get; set; }

        public DelegateCommand OpenMcq { get; set; }

        public DelegateCommand OpenPeerDiscussion { get; set; }


        public DelegateCommand OpenPlannedLearning { get; set; }

        public DelegateCommand OpenReflectiveAccount { get; set; }


        public DelegateCommand OpenUnplannedLearning { get; set; }

        public string ArticleId { get; set; }

        bool _articleHasMcq;
        /// <summary>
        /// Change notification comes through SetProperty. The constructor sets it to false, and
        /// only OnNavigatedTo can make it true.
        /// </summary>
        public bool ArticleHasMcq
        {
            get
            {
                return _articleHasMcq;
            }
            set
            {
                SetProperty(ref _articleHasMcq, value);
            }
        }

        #endregion

        public CpdOptionsPageViewModel(INavigationService navigationService, Repository contentRepository) : base(navigationService)
        {
            ArticleHasMcq = false;

            OpenPlannedLearning = new DelegateCommand(DoOpenPlannedLearning);
            OpenUnplannedLearning = new DelegateCommand(DoOpenUnplannedLearningAsync);
            OpenMcq = new DelegateCommand(DoOpenMcq);
            OpenPeerDiscussion = new DelegateCommand(DoOpenPeerDiscussionAsync);
            OpenReflectiveAccount = new DelegateCommand(DoOpenReflectiveAccount);
            Cancel = new DelegateCommand(DoCancelPageAsync);

            this.contentRepository = contentRepository;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {

            base.OnNavigatedTo(parameters);

            // Without the key, ArticleId and ArticleHasMcq keep their current values, which on a
            // first visit are null and false.
            if (parameters.ContainsKey(KEY_ARTICLE_ID))
            {
                ArticleId = (string)parameters[KEY_ARTICLE_ID];

                // True only when the repository has a test for the article and no MCQ user content
                // is stored for it yet. A test plus stored MCQ content gives false, so the option
                // is hidden once the test is done.
                ArticleHasMcq = contentRepository.GetTestForArticleId(ArticleId) != null && contentRepository.GetUserContentOfTypeForArticleId(ArticleId, FormType.MCQ) == null;
            }

        }

        private void DoOpenReflectiveAccount()
        {
            OpenFormForType(FormType.ReflectiveAccount);
        }

        /// <summary>
        /// The id is passed under "a_id", not KEY_ARTICLE_ID. This is the only command that
        /// navigates before clearing the popup stack.
        /// </summary>
        private async void DoOpenMcq()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("a_id", ArticleId);
            await _navigationService.NavigateAsync("McqPage", param);
            await _navigationService.ClearPopupStackAsync();
        }

        #region Private Methods


        private void DoOpenUnplannedLearningAsync()
        {
            OpenFormForType(FormType.UnplannedLearning);
        }
        private void DoOpenPlannedLearning()
        {
            OpenFormForType(FormType.PlannedLearning);
        }
        private void DoOpenPeerDiscussion()
        {
            OpenFormForType(FormType.PeerDiscussion);
        }

        private void DoOpenPeerDiscussionAsync()
        {
            OpenFormForType(FormType.PeerDiscussion);
        }

        private async void DoCancelPageAsync()
        {
            await _navigationService.ClearPopupStackAsync();
        }

        /// <summary>
        /// The form type goes under "key_form_type", and the article id is added only when one was
        /// received. The popup stack is cleared with (null, false) before GenericFormPage is
        /// pushed.
        /// </summary>
        private async void OpenFormForType(FormType formType)
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("key_form_type", formType);
            if (ArticleId != null)
            {
                parameters.Add(CpdOptionsPageViewModel.KEY_ARTICLE_ID, ArticleId);
            }
            await _navigationService.ClearPopupStackAsync(null, false);
            await _navigationService.NavigateAsync("GenericFormPage", parameters);
        }
        #endregion

    }
}
