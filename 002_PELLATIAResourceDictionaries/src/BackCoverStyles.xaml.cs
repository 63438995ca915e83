/*
 * Code-behind for a build-time-compiled XAML class; its constructor loads the markup.
 */
using Xamarin.Forms.Xaml;

namespace PELLATIA.ResourceDictionaries
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackCoverStyles
    {
        public BackCoverStyles()
        {
            // Without this call, nothing declared in the XAML gets created.
            InitializeComponent();
        }
    }
}
