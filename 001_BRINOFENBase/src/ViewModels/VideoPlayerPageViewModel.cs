/*
 * Backs a video player page. The constructor sets a default player height of 200 and shows the
 * close button only when the search result display page is marked as open in the application
 * properties. Initialize reads the "videoLink" navigation parameter into VideoSource. The close
 * command navigates back, and OnNavigatedTo and OnNavigatedFrom do nothing.
 */
using FormsVideoLibrary;
using BRINOFEN.Base.Models.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels
{
    public class VideoPlayerPageViewModel : BindableBase, INavigationAware, IInitialize
    {
        private readonly INavigationService _navigationService;
        private readonly IDeviceInfo _deviceInfo;
        private string _title;
        private double _videoPlayerHeight;
        private VideoSource _videoSource;
        private bool _showCloseButton;

        public VideoPlayerPageViewModel(INavigationService navigationService, IDeviceInfo deviceInfo)
        {
            _navigationService = navigationService;
            this._deviceInfo = deviceInfo;
            VideoPlayerHeight = 200;
            ClosePage = new DelegateCommand(DoClosePage);
            // ContainsKey is checked before the cast so that a missing key leaves ShowCloseButton
            // false instead of throwing. A stored value that is not a bool would still make the
            // cast throw.
            if (Application.Current.Properties.ContainsKey("IsSearchResultDisplayPageOpen") &&
                (bool)Application.Current.Properties["IsSearchResultDisplayPageOpen"])
            {
                ShowCloseButton = true;
            }
        }

        public DelegateCommand ClosePage { get; set; }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public double VideoPlayerHeight
        {
            get { return _videoPlayerHeight; }
            set { SetProperty(ref _videoPlayerHeight, value); }
        }

        public VideoSource VideoSource
        {
            get { return _videoSource; }
            set { SetProperty(ref _videoSource, value); }
        }


        public bool ShowCloseButton
        {
            get { return _showCloseButton; }
            set { SetProperty(ref _showCloseButton, value); }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Without parameters or a "videoLink" key, VideoSource stays null and nothing is loaded.
        /// The value is cast to string and turned into a URI-based source.
        /// </summary>
        public void Initialize(INavigationParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey("videoLink"))
            {
                VideoSource = VideoSource.FromUri((string)parameters["videoLink"]);
            }
        }

        private void DoClosePage()
        {
            _navigationService.GoBackAsync();
        }
    }
}
