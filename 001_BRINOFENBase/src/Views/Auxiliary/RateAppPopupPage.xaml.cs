/*
 * Popup page from compiled XAML; the constructor loads its markup and adds no behavior.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Auxiliary
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateAppPopupPage : PopupPage
    {
        public RateAppPopupPage()
        {
            InitializeComponent();
        }
    }
}
