/*
 * Login page that keeps an "IsLoginPageOpen" flag in the app-wide Properties dictionary: set true
 * when the page appears, false when it disappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Auxiliary.LoginPages
{
    public partial class JALBEREXLoginPage : ContentPage
    {
        public JALBEREXLoginPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Application.Current.Properties["IsLoginPageOpen"] = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Stored as false rather than removed, so the key stays present once the page has been
            // shown.
            Application.Current.Properties["IsLoginPageOpen"] = false;
        }
    }
}
