/*
 * Bindable view model with no state, commands or behaviour.
 */
using Prism.Mvvm;

namespace BRINOFEN.Base.ViewModels
{
    public class NoConnectionPageViewModel : BindableBase
    {
        public NoConnectionPageViewModel()
        {
            
        }
    }
}
