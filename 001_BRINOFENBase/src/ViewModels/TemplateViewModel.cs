/*
 * Handles the template screen. The constructor records whether the device is a tablet or a phone,
 * and the two commands pass their work to other parts of the app through the event aggregator. A
 * tapped item publishes a ContentMenuNavigationEvent carrying the item id and the application
 * name. The toggle command publishes ToggleMasterIsPresentedEvent with true, so the view model
 * does no navigation itself.
 */
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Messages;
using BRINOFEN.Base.Models;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels
{
    public class TemplateViewModel : BaseViewModel
    {

        IEventAggregator _eventAggregator;

 
        /// <summary>
        /// Exactly one of IsPhone and IsTablet is true. Any idiom other than Tablet, including
        /// desktop or unknown, counts as a phone.
        /// </summary>
        public bool IsPhone { get; set; }
        public bool IsTablet { get; set; }
        public DelegateCommand<string> TemplateItemTapped { get; set; }
        public DelegateCommand ToggleMasterIsPresented { get; set; }


        public TemplateViewModel(INavigationService navigationService, IEventAggregator eventAggregator) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            TemplateItemTapped = new DelegateCommand<string>(DoTemplateItemTapped);
            ToggleMasterIsPresented = new DelegateCommand(DoToggleMasterIsPresented);
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                IsPhone = false;
                IsTablet = true;
            }
            else
            {
                IsPhone = true;
                IsTablet = false;
            }
        }

        private void DoTemplateItemTapped(string id)
        {
            // The message title is always the "AppName" resource rather than anything taken from
            // the tapped item, and the resource must exist or the lookup throws.
            var title = (string)Application.Current.Resources["AppName"];


            var message = new ContentNavigationMessage
            {
                NodeId = id,
                NodeTitle = title
            };

            _eventAggregator.GetEvent<ContentMenuNavigationEvent>()
                .Publish(message);
        }

        private void DoToggleMasterIsPresented()
        {
            // Always publishes true, so subscribers get the same payload on every tap and must do
            // the toggling themselves.
            _eventAggregator.GetEvent<ToggleMasterIsPresentedEvent>().Publish(true);
        }

    }
}
