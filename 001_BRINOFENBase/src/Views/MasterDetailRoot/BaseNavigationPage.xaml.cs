/*
 * Navigation page subclass whose code-behind only loads its compiled XAML markup on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.MasterDetailRoot
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BaseNavigationPage : NavigationPage
	{
		public BaseNavigationPage()
		{
			InitializeComponent();
		}
	}
}
