/*
 * Compiles the XAML resource dictionary for app settings and loads its entries when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PELLATIA.ResourceDictionaries
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppSettings : ResourceDictionary
	{

		public AppSettings ()
		{
			InitializeComponent ();
        }
	}
}
