// Stand-in for Rg.Plugins.Popup and Prism.Plugin.Popups (not served here): popup pages kept on their own stack above the app's pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage { }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();
        public static PopupNavigation Instance { get; } = new PopupNavigation();
        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public Task PushAsync(PopupPage page)
        {
            // Only records the page, with no Pushing or Pushed events, unlike Rg.Plugins.Popup,
            // which shows it and raises both.
            _stack.Add(page);
            return Task.CompletedTask;
        }

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public Task RemovePageAsync(PopupPage page)
        {
            // A page that is not on the stack still raises Popped here, whereas Rg.Plugins.Popup
            // throws InvalidOperationException.
            _stack.Remove(page);
            Popped?.Invoke(this, new PopupNavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true) => RemovePageAsync(_stack[_stack.Count - 1]);
    }

    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page) => Page = page;
        public PopupPage Page { get; }
    }
}

namespace Prism.Plugin.Popups
{
    public static class PopupExtensions
    {
        // Pops every popup, then tells the page beneath them that it is shown again.
        public static Task<INavigationResult> ClearPopupStackAsync(this INavigationService navigationService, INavigationParameters parameters = null, bool animated = true) =>
            PageNavigationService.Run(async () =>
            {
                var p = parameters ?? new NavigationParameters();
                var stack = PopupNavigation.Instance.PopupStack;
                while (stack.Count > 0)
                {
                    var popup = stack[stack.Count - 1];
                    await PopupNavigation.Instance.RemovePageAsync(popup);
                    PageNavigationService.Call<INavigatedAware>(popup, a => a.OnNavigatedFrom(p));
                }
                PageNavigationService.Call<INavigatedAware>(PageNavigationService.Top(false), a => a.OnNavigatedTo(p));
            });
    }
}
