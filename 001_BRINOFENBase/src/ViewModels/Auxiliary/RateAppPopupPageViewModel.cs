/*
 * Handles the user's answer to the rate-the-app popup by storing a settings entry with the current
 * UTC time under a key for that answer, then closing the popup. Rating opens the store page for
 * the platform first, and both commands save before going back.
 */
using System;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Infrastructure;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Plugin.StoreReview;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Auxiliary
{
    public class RateAppPopupPageViewModel : BaseViewModel, INavigationAware
    {
        private readonly Repository _contentRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPageDialogService _dialogService;

        public string ArticleId { get; set; }

        public RateAppPopupPageViewModel(INavigationService navigationService,
            Repository contentRepository,
            IEventAggregator eventAggregator,
            IPageDialogService dialogService) : base(navigationService)
        {
            _contentRepository = contentRepository;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;

            OnRateApp = new DelegateCommand(DoRateApp);
            ClosePage = new DelegateCommand(DoClosePage);
        }

        public DelegateCommand OnRateApp { get; set; }

        public DelegateCommand ClosePage { get; set; }


        private async void DoClosePage()
        {
            // The key records that the popup was declined. DateTime.ToString uses the current
            // culture, so whatever reads this value must parse it with the same culture.
            await _contentRepository.SetSettingsKeyAndValue(MXConstants.RATE_APP_DECLINED, DateTime.UtcNow.ToString());
            await _navigationService.GoBackAsync();
        }

        private async void DoRateApp()
        {
            // The platform is matched by its exact string name, so every platform other than iOS
            // takes the store-listing branch.
            if (Device.RuntimePlatform == "iOS")
            {
                // The App Store id is read from the application resources. The cast throws if that
                // resource is missing or is not a string.
                CrossStoreReview.Current.OpenStoreReviewPage((string)Application.Current.Resources["AppleId"]);
            }
            else
            {
                CrossStoreReview.Current.OpenStoreListing("com.jalberex.thebmj");
            }

            // The success key is saved only after the store call returns, and the popup closes
            // only after the save has finished.
            await _contentRepository.SetSettingsKeyAndValue(MXConstants.RATE_APP_SUCCESS, DateTime.UtcNow.ToString());
            await _navigationService.GoBackAsync();
        }
    }
}
