/*
 * Backs a media player page with a bindable source, a height and a close-button flag. The
 * constructor sets the player height from the injected device info and reads an app-wide property
 * to decide whether the close button is shown. Initialize, called by Prism during navigation, then
 * loads the source from the "videoLink" parameter, and ClosePage navigates back.
 */
using FormsVideoLibrary;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Auxiliary.AudioPlayerPage
{
    public class AudioPlayerPageViewModel : BindableBase, INavigationAware, INavigatedAware, IInitialize
    {
        // ---------------------------------------
        // Private Variables 
        // ---------------------------------------
        readonly INavigationService _navigationService;
        private readonly Models.Interfaces.IDeviceInfo _deviceInfo;

        string _title;
        double _videoPlayerHeight;
        VideoSource _videoSource;
        bool _showCloseButton;


        public AudioPlayerPageViewModel(INavigationService navigationService, Models.Interfaces.IDeviceInfo deviceInfo)
        {
            _navigationService = navigationService;
            _deviceInfo = deviceInfo;

            // Leaves 100 units of the screen for other content, so a screen height of 800 gives a
            // player height of 700. It is set only here, so it does not follow later size changes.
            VideoPlayerHeight = _deviceInfo.ScreenHeight - 100;

            ClosePage = new DelegateCommand(DoClosePage);

            //Saves if the player can be closed from the search carousel page, where this information is avaible
            if (((Application.Current.Properties.ContainsKey("IsSearchResultDisplayPageOpen")
                && (bool)Application.Current.Properties["IsSearchResultDisplayPageOpen"])))
            {
                ShowCloseButton = true;
            }
        }

        public DelegateCommand ClosePage { get; set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public double VideoPlayerHeight
        {
            get => _videoPlayerHeight;
            set => SetProperty(ref _videoPlayerHeight, value);
        }
        
        public VideoSource VideoSource
        {
            get => _videoSource;
            set => SetProperty(ref _videoSource, value);
        }

        public bool ShowCloseButton
        {
            get => _showCloseButton;
            set => SetProperty(ref _showCloseButton, value);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }

        public void Initialize(INavigationParameters parameters)
        {
            if (parameters != null )
            {
                if (parameters.ContainsKey("videoLink"))
                {
                    // With no parameters or no "videoLink" key, VideoSource stays null. The value
                    // must be a string URI, or the cast fails.
                    VideoSource = VideoSource.FromUri((string)parameters["videoLink"]);
                }
            }

        }
        private void DoClosePage()
        {
            _navigationService.GoBackAsync();
        }
    }
}
