/*
 * Code-behind for a Xamarin.Forms resource dictionary whose XAML is compiled at build time.
 */
namespace PELLATIA.ResourceDictionaries
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Colors : global::Xamarin.Forms.ResourceDictionary
    {
        public Colors()
        {
            // Loads the entries declared in the paired XAML into this dictionary.
            InitializeComponent();
        }
    }
}
