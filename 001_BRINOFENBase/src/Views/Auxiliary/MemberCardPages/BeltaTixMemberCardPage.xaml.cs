/*
 * Compiled XAML page with no code-behind logic; the constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRINOFEN.Base.Views.Auxiliary.MemberCardPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeltaTixMemberCardPage : ContentPage
    {
        public BeltaTixMemberCardPage()
        {
            InitializeComponent();
        }
    }
}
