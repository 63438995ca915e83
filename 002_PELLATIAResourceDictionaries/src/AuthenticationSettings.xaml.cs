/*
 * Compiles the XAML resource dictionary for authentication settings and loads its entries through
 * InitializeComponent when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PELLATIA.ResourceDictionaries
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationSettings : ResourceDictionary
    {
        public AuthenticationSettings()
        {
            InitializeComponent();
        }
    }
}
