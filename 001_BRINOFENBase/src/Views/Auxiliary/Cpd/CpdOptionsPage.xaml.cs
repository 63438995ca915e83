/*
 * Popup page from compiled XAML; the constructor loads its markup and adds no behavior.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Auxiliary.Cpd
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CpdOptionsPage : PopupPage
    {
        public CpdOptionsPage()
        {
            InitializeComponent();
        }
    }
}
