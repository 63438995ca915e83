namespace PELLATIA.ResourceDictionaries
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Colors : global::Xamarin.Forms.ResourceDictionary
    {
        public Colors()
        {
            // Fills the dictionary from Colors.xaml; skipping it leaves every colour key
            // unresolved.
            InitializeComponent();
        }
    }
}

namespace PELLATIA.ResourceDictionaries.Pages
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AllPagesStyles : global::Xamarin.Forms.ResourceDictionary
    {
        public AllPagesStyles()
        {
            // Loads the XAML, which declares no entries.
            InitializeComponent();
        }
    }
}
