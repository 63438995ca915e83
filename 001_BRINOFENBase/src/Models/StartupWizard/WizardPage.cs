using Xamarin.Forms;

namespace BRINOFEN.Base.Models.StartupWizard
{
    /// <summary>
    /// Onboarding slide showing the image wizard_page_{PageNumber}.png (PageNumber counts from 1).
    /// </summary>
    public class WizardPage : NodeBase
    {
        public int PageNumber { get; set; }

        public override View LoadSelf()
        {
            return new Image
            {
                Source = $"wizard_page_{PageNumber}.png",
                Aspect = Aspect.AspectFit
            };
        }
    }
}
