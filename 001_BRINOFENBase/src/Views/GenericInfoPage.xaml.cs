/*
 * Code-behind of a plain content page: the constructor only loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericInfoPage : ContentPage
    {
        public GenericInfoPage()
        {
            InitializeComponent();
        }
    }
}
