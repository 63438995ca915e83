/*
 * Xamarin.Forms page whose constructor loads its XAML-declared layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views
{
    public partial class Start : ContentPage
    {
        public Start()
        {
            // Creates the XAML-declared controls; must run before they are used.
            InitializeComponent();
        }
    }
}
