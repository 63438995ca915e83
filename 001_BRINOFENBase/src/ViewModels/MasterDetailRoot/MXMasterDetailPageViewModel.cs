/*
 * Backs the root master-detail page. The constructor sets app-wide values in
 * Application.Current.Properties: the text size, with a fallback from the resources, the root menu
 * mode, and a zeroed download-attempt count. It then subscribes five handlers on the event
 * aggregator. The handlers open the carousel for a content node, update whether the swipe gesture
 * is enabled, open or close the master pane, and show login when protected content is reached.
 * Destroy removes the same five subscriptions.
 */
using System;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Infrastructure;
using BRINOFEN.Base.Messages;
using BRINOFEN.Base.Models.Enums;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace BRINOFEN.Base.ViewModels.MasterDetailRoot
{
    public class MXMasterDetailPageViewModel : BaseViewModel, IDestructible
    {
        #region fields

        private bool _isGestureEnabled;
        private int _burgerTapCount;


        private readonly IEventAggregator _eventAggregator;
        private readonly Repository _contentRepository;

        #endregion

        #region props

        public bool IsGestureEnabled
        {
            get => _isGestureEnabled;
            set => SetProperty(ref _isGestureEnabled, value);
        }

        #endregion


        public MXMasterDetailPageViewModel(INavigationService navigationService,
            IEventAggregator eventAggregator,
            Repository contentRepository) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _contentRepository = contentRepository;

            var textSize = _contentRepository.GetTextSizePreset();

            // A preset that is null, empty or whitespace counts as missing, and the fontRegular
            // resource is used instead.
            if (!string.IsNullOrWhiteSpace(textSize))
            {
                Application.Current.Properties["TextSize"] = textSize;
            }
            else
            {
                // The cast throws if the fontRegular resource is missing or is not a string.
                Application.Current.Properties["TextSize"] = (string)Application.Current.Resources["fontRegular"];
            }

            // These values are overwritten every time an instance is created, so the
            // download-attempt count starts again at zero.
            Application.Current.Properties["MenuMode"] = MenuMode.Root;
            Application.Current.Properties["DownloadAttemptsCount"] = 0;

            // Subscriptions are made once per instance and removed only when its page is
            // destroyed, so a second living instance would also react to every event.
            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            // HandleContentNavigation is overloaded. Each Subscribe call picks the overload whose
            // parameter matches that event's payload type.
            _eventAggregator.GetEvent<ContentMenuNavigationEvent>().Subscribe(HandleContentNavigation);
            _eventAggregator.GetEvent<ContentMenuNavigationAndPositionEvent>().Subscribe(HandleContentNavigation);
            _eventAggregator.GetEvent<ToggleIsGestureEnabledEvent>().Subscribe(HandleToggleIsGestureEnabled);
            _eventAggregator.GetEvent<ToggleMasterIsPresentedEvent>().Subscribe(HandleToggleMasterIsPresentedEvent);
            _eventAggregator.GetEvent<AuthenticationRequiredEvent>().Subscribe(HandleAuthenticationRequiredEvent);
        }

        public void Destroy()
        {
            // Destroy has to mirror SubscribeEvents exactly. A handler added there but not removed
            // here keeps responding to events after the page is gone.
            _eventAggregator.GetEvent<ContentMenuNavigationEvent>().Unsubscribe(HandleContentNavigation);
            _eventAggregator.GetEvent<ContentMenuNavigationAndPositionEvent>().Unsubscribe(HandleContentNavigation);
            _eventAggregator.GetEvent<ToggleIsGestureEnabledEvent>().Unsubscribe(HandleToggleIsGestureEnabled);
            _eventAggregator.GetEvent<ToggleMasterIsPresentedEvent>().Unsubscribe(HandleToggleMasterIsPresentedEvent);
            _eventAggregator.GetEvent<AuthenticationRequiredEvent>().Unsubscribe(HandleAuthenticationRequiredEvent);
        }

        private async void HandleContentNavigation(ContentNavigationMessage message)
        {
            // Values are added one by one, so a title containing '&' or '=' stays whole.
            var navigationParams = new NavigationParameters { { "nodeId", message.NodeId }, { "nodeTitle", message.NodeTitle }, { "nodeGroupName", message.NodeGroupName } };
            // The path is relative, so it resolves from this master-detail page rather than
            // resetting the whole stack.
            await _navigationService.NavigateAsync("BaseNavigationPage/MasterCarousel", navigationParams);
        }

        private async void HandleContentNavigation(ContentNavigationAndPositionMessage message)
        {
            // This overload sends positionNodeId, taken from NodeIdForPosition, in place of
            // nodeGroupName.
            var navigationParams = new NavigationParameters { { "nodeId", message.NodeId }, { "nodeTitle", message.NodeTitle }, { "positionNodeId", message.NodeIdForPosition } };
            await _navigationService.NavigateAsync("BaseNavigationPage/MasterCarousel", navigationParams);
        }

        public void ManageIsGestureEnabled()
        {
            // The request is published only while the main page is a master-detail page with its
            // master pane closed.
            if (Application.Current.MainPage is MasterDetailPage page && !page.IsPresented)
            {
                _eventAggregator.GetEvent<ShouldGestureBeEnabledInsideCarousel>().Publish();
            }
        }

        /// <summary>
        /// Example: position 0 always enables the gesture. At position 2 it is enabled only if the
        /// main page is a master-detail page with its master pane showing, and it is disabled
        /// otherwise, including when the main page is some other type.
        /// </summary>
        private void HandleToggleIsGestureEnabled(CarouselPositionMessage message)
        {
            if (message.CarouselPosition == 0)
            {
                IsGestureEnabled = true;
            }
            else
            {
                var mainPage = Application.Current.MainPage as MasterDetailPage;

                if (mainPage != null)
                {
                    if (mainPage.IsPresented)
                    {
                        IsGestureEnabled = true;
                    }
                    else
                    {
                        IsGestureEnabled = false;
                    }
                }
                else
                {
                    IsGestureEnabled = false;
                }
            }
        }

        private void HandleToggleMasterIsPresentedEvent(bool shouldBePresented)
        {
            var mainPage = Application.Current.MainPage as MasterDetailPage;

            if (mainPage != null)
            {
                // Nothing happens if the main page is not a master-detail page.
                mainPage.IsPresented = shouldBePresented;
            }
        }

        private async void HandleAuthenticationRequiredEvent(bool isFreeContent)
        {
            // The user is read through MXRepo.Repository, not the injected _contentRepository.
            var user = MXRepo.Repository.GetCurrentUser();
            // A null user or an unauthorized user both count as signed out. Free content never
            // triggers the login page.
            if (user == null || !user.IsAuthorized)
            {
                if (!isFreeContent)
                {
                    // The login page is pushed modally through the useModalNavigation query flag.
                    await _navigationService
                            .NavigateAsync("LoginPage?useModalNavigation=true");
                }
            }
        }
    }
}
