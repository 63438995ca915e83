/*
 * Runs a two-step page that starts the user's next CPD year. Step one is visible at first. The
 * ChangeCPDYear command moves the stored CPD year forward by one, saves the user, fills in the
 * step-two title and message, and then swaps which step is shown. Cancel goes back and asks the
 * previous page to reload. The email-entry flag also drives whether parts of the layout hide while
 * the user types.
 */
using System;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Messages;
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Auxiliary.User
{
    public class ChangeCPDYearPageViewModel : BaseViewModel
    {
        public const string PAGE_NAME = "ChangeCPDYearPage";

        #region fields

        private bool _isLoading;
        /// <summary>
        /// Only one step is visible at a time. DoChangeCPDYear is the only code here that swaps the
        /// two flags.
        /// </summary>
        private bool _isStepOneVisible = true;
        private bool _isStepTwoVisible;
        private bool _isEmailEntryActive;
        private bool _shouldHideWhileTyping;
        private string _cpdYear;
        private string _userMessage;
        private string _secondStepTitle;
        private string _secondStepMessage;
        private readonly IAnalytics _analytics;
        private readonly INetworkService networkService;
        private readonly IErrorLog _errorLog;

        #endregion

        #region props

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsStepOneVisible
        {
            get => _isStepOneVisible;
            set => SetProperty(ref _isStepOneVisible, value);
        }

        public bool IsStepTwoVisible
        {
            get => _isStepTwoVisible;
            set => SetProperty(ref _isStepTwoVisible, value);
        }

        public bool IsEmailEntryActive
        {
            get => _isEmailEntryActive;
            set
            {
                SetProperty(ref _isEmailEntryActive, value);
                // Phones hide the content whenever the email entry is active. For example, if the
                // entry is active on a phone, ShouldHideWhileTyping becomes false. On every other
                // idiom it stays true.
                ShouldHideWhileTyping = Device.Idiom == TargetIdiom.Phone ? !IsEmailEntryActive : true;
            }
        }

        public bool ShouldHideWhileTyping
        {
            get => _shouldHideWhileTyping;
            set => SetProperty(ref _shouldHideWhileTyping, value);
        }

        public string CpdYear
        {
            get => _cpdYear;
            set => SetProperty(ref _cpdYear, value);
        }

        public string UserMessage
        {
            get => _userMessage;
            set => SetProperty(ref _userMessage, value);
        }

        public string SecondStepTitle
        {
            get => _secondStepTitle;
            set => SetProperty(ref _secondStepTitle, value);
        }

        public string SecondStepMessage
        {
            get => _secondStepMessage;
            set => SetProperty(ref _secondStepMessage, value);
        }
        #endregion

        public DelegateCommand Cancel { get; set; }

        public DelegateCommand ChangeCPDYear { get; set; }

        public Repository _contentRepository { get; }

        public IEventAggregator EventAggregator { get; }


        public ChangeCPDYearPageViewModel(INavigationService navigationService, Repository contentRepository, IEventAggregator eventAggregator, IAnalytics analytics, IErrorLog errorLog, INetworkService networkService) : base(navigationService)
        {
            Cancel = new DelegateCommand(DoCancel);
            ChangeCPDYear = new DelegateCommand(DoChangeCPDYear);
            _contentRepository = contentRepository;
            EventAggregator = eventAggregator;
            this._analytics = analytics;
            this.networkService = networkService;
            _errorLog = errorLog;
        }

        private async void DoChangeCPDYear()
        {
            var user = _contentRepository.GetCurrentUser();

            try
            {
                // A null user or non-numeric CPDYear throws here; the error is logged and step two
                // then tells the user that the year could not be started.
                var year = int.Parse(user.CPDYear);

                // Worked example with Y as the current UTC year: a stored year of Y becomes Y+1,
                // the check Y+1 < Y+1 is false, and the year advances. A stored year of Y+1
                // becomes Y+2, which exceeds Y+1, so the change is refused. A new year is
                // therefore never more than one year ahead of the clock.
                year += 1;
                
                if(DateTime.UtcNow.Year + 1 < year)
                {
                    SecondStepTitle = "Unable to start new CPD year";
                    SecondStepMessage = "You have already started your new CPD year and are unable to start another at this point.";
                }
                else
                {
                    // CPDYear and ActiveCPDYear are both set to the new year before the user is
                    // saved, so the two stay equal after a successful change.
                    user.CPDYear = year.ToString();
                    user.ActiveCPDYear = year.ToString();
                    _contentRepository.SaveUserInfo(user);

                    SecondStepTitle = "New CPD year started";
                    SecondStepMessage = "You have successfully started your new CPD year and can begin adding records. Your previous years CPD records and points have been archived and can be accessed using the CPD archive button.";
                }

            }
            catch (Exception ex)
            {
                // These messages are set before the awaited log call, so they are in place even if
                // posting the error takes time.
                SecondStepTitle = "Unable to start new CPD year";
                SecondStepMessage = "We couldn't start your new CPD year.";
                await _errorLog.PostErrorMessage(_contentRepository, ex.Message, ex.StackTrace);
            }



            // This runs on every path: success, refusal and exception. Step two always appears
            // with whichever title and message were set above.
            IsStepOneVisible = false;
            IsStepTwoVisible = true;
            return;
        }

        private async void DoCancel()
        {
            // The parameters are parsed from query text, so the receiving page gets shouldReload
            // as the string "true", not as a bool.
            var navigationParameters = new NavigationParameters("shouldReload=true");
            await _navigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Builds an analytics event keyed to the current user id and sends it through
        /// IAnalytics.PushEvent.
        /// </summary>
        private void PushEvent()
        {
            var ev = new AnalyticsEvent();
            ev.Key = "cahnge_cpd_year";
            ev.Value = "cahnge_cpd_year";
            ev.UserInfoKey = "user_authentication_id";
            ev.UserInfoValue = _contentRepository.GetCurrentUserId();
            _analytics.PushEvent(ev);
        }
    }
}
