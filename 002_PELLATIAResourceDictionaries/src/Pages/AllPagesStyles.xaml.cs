/*
 * Code-behind of a ResourceDictionary, whose entries all come from the compiled XAML loaded by the
 * constructor.
 */
namespace PELLATIA.ResourceDictionaries.Pages
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AllPagesStyles : global::Xamarin.Forms.ResourceDictionary
    {
        public AllPagesStyles()
        {
            InitializeComponent();
        }
    }
}
