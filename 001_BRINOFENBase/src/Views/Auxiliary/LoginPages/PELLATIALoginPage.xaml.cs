/*
 * Login page that records in the app's shared properties whether it is on screen: IsLoginPageOpen
 * is set on appearing and cleared on disappearing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Auxiliary.LoginPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PELLATIALoginPage : ContentPage
    {
        public PELLATIALoginPage()
        {
            InitializeComponent();
        }

        // Settings opens the login page only while this is false.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Application.Current.Properties["IsLoginPageOpen"] = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cleared on any disappearance, including when another page is pushed over it.
            Application.Current.Properties["IsLoginPageOpen"] = false;
        }
    }
}
