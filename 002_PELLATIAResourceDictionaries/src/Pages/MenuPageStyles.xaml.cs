/*
 * Partial code-behind class whose constructor loads its XAML markup, compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace PELLATIA.ResourceDictionaries.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPageStyles
    {
        public MenuPageStyles()
        {
            // Without this call, nothing declared in the XAML is created.
            InitializeComponent();
        }
    }
}
