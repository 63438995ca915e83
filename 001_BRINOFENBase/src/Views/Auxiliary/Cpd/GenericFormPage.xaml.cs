/*
 * Compiled XAML form page; McqPage derives from it, so constructor changes affect both.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Auxiliary.Cpd
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericFormPage : ContentPage
    {
        public GenericFormPage()
        {
            InitializeComponent();
        }
    }
}
