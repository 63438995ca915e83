/*
 * Edits the signed-in user's profile. The constructor loads the user for the current id and falls
 * back to a new empty AppUser when none is found, so the binding target is never null. Saving
 * persists the user, updates the user's content timestamp, sends an analytics event and closes the
 * page. Closing always tells the previous page whether a save has happened.
 */
using System;

using BRINOFEN.Base.Messages;
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Auxiliary.User
{
    public class EditProfilePageViewModel : BaseViewModel
    {
        public const string PAGE_NAME = "EditProfilePage";

        #region fields

        #endregion

        public DelegateCommand SaveUserInfo { get; set; }

        public DelegateCommand ClosePage { get; set; }

        private readonly Repository _contentRepository;
        private readonly IAnalytics analytics;
        #region props

        BRINOFEN.Base.Models.Profile.AppUser _user;
        public BRINOFEN.Base.Models.Profile.AppUser User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        public DateTime MinDate
        {
            get => _minDate;
            set => SetProperty(ref _minDate, value);
        }
        DateTime _minDate = new DateTime(1900, 1, 1);
        
        /// <summary>
        /// Once set to true this is never reset, so closing the page after any save reports an
        /// update.
        /// </summary>
        bool _userIsUpdated;

        private string CurrentUserId;

        #endregion

        public EditProfilePageViewModel(INavigationService navigationService,
            Repository contentRepository,
            IAnalytics analytics) : base(navigationService)
        {
            _contentRepository = contentRepository;
            this.analytics = analytics;
            // The title comes from the application resources. The cast throws if the entry is not
            // a string.
            Title = (string)Xamarin.Forms.Application.Current.Resources["editProfilePageTitle"];

            SaveUserInfo = new DelegateCommand(DoSaveUserInfo);
            ClosePage = new DelegateCommand(DoClosePageAsync);
            CurrentUserId = _contentRepository.GetCurrentUserId();
            User = contentRepository.GetUserForUserId(CurrentUserId);

            if (User == null)
            {
                User = new Models.Profile.AppUser();
            }
        }

        private void DoClosePageAsync()
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("key_update_user", _userIsUpdated);
            // GoBackAsync is not awaited, so callers return before the navigation has finished.
            _navigationService.GoBackAsync(navigationParameters);
        }

        private void DoSaveUserInfo()
        {
            // The flag is set first so that the close at the end of this method reports the
            // update.
            _userIsUpdated = true;
            _contentRepository.SaveUserInfo(User);
            // This runs after SaveUserInfo and uses User.Id. For a fallback AppUser, that id is
            // whatever a new AppUser holds.
            _contentRepository.UpdateUserContentTimeStamp(User.Id);
            PushEvent();
            DoClosePageAsync();
        }

        private void PushEvent()
        {
            var ev = new AnalyticsEvent();
            ev.Key = "edit_profile";
            ev.Value = "edit_profile";
            ev.UserInfoKey = "user_authentication_id";
            ev.UserInfoValue = _contentRepository.GetCurrentUserId();
            // This event is sent through PushNavigationEvent rather than PushEvent.
            analytics.PushNavigationEvent(ev);
        }

    }
}
