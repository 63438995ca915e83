/*
 * Compiled XAML page whose code-behind does nothing beyond loading the markup in its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Auxiliary.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeCPDYearPage : ContentPage
    {
        public ChangeCPDYearPage()
        {
            InitializeComponent();
        }
    }
}
