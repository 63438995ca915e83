// Stand-in for Prism.Forms (not served here): navigation service bound to one page (or to the app when page is null).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.Unity;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Navigation
{
    class PageNavigationService : INavigationService
    {
        class Result : INavigationResult
        {
            public bool Success => Exception == null;
            public Exception Exception { get; set; }
        }

        static readonly ConditionalWeakTable<Page, string> Names = new ConditionalWeakTable<Page, string>();
        // A popped page's service navigates from the page that was beneath it.
        static readonly ConditionalWeakTable<Page, Page> Beneath = new ConditionalWeakTable<Page, Page>();
        readonly UnityContainerExtension _container;
        readonly Page _page;

        public PageNavigationService(UnityContainerExtension container, Page page)
        {
            _container = container;
            _page = page;
        }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        // A leading "/" (or a service with no page yet) replaces MainPage; otherwise navigation starts at this service's page.
        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => Run(() =>
        {
            Page from = null;
            if (!name.StartsWith("/") && _page != null)
                from = _page is PopupPage ? Top(false) : Beneath.TryGetValue(_page, out var beneath) ? beneath : _page;
            return Go(from, new Queue<string>(name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)), parameters ?? new NavigationParameters(), true);
        });

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => Run(async () =>
        {
            var page = _page ?? Top(true);
            Page popped;
            if (page is PopupPage popup && PopupNavigation.Instance.PopupStack.Contains(popup))
            {
                await PopupNavigation.Instance.RemovePageAsync(popup);
                popped = popup;
            }
            else if (page.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
                popped = await navigationPage.PopAsync(false);
            else if (page.Navigation.ModalStack.Count > 0)
                popped = await page.Navigation.PopModalAsync(false);
            else
                throw new InvalidOperationException("There is no page to go back to.");
            var p = parameters ?? new NavigationParameters();
            Beneath.Remove(Leaf(popped));
            Beneath.Add(Leaf(popped), Top(false));
            WentBack(popped, p);
        });

        // Navigations of this service in progress: pages popped meanwhile are its own, others the device's (back key).
        static int _running;

        internal static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            _running++;
            try
            {
                await navigation();
                return new Result();
            }
            catch (Exception e)
            {
                return new Result { Exception = e };
            }
            finally
            {
                _running--;
            }
        }

        // The device's back key popped a page, popup or modal page: its view model and the one shown again are told, as Prism does.
        internal static void SystemGoBack(Page popped)
        {
            if (_running > 0) return;
            WentBack(popped, new NavigationParameters());
        }

        // After a page went back: its view model and the one shown again are told, then the popped page is destroyed.
        static void WentBack(Page popped, INavigationParameters p)
        {
            Call<INavigatedAware>(Leaf(popped), a => a.OnNavigatedFrom(p));
            Call<INavigatedAware>(Top(true), a => a.OnNavigatedTo(p));
            Destroy(popped);
        }

        // Pages that a navigation removes are destroyed, as Prism does: their children first, then the page and its view model.
        static void Destroy(Page page)
        {
            if (page is MasterDetailPage md) { Destroy(md.Master); Destroy(md.Detail); }
            if (page is NavigationPage np) foreach (var child in np.Navigation.NavigationStack.Reverse()) Destroy(child);
            (page as IDestructible)?.Destroy();
            Call<IDestructible>(page, a => a.Destroy());
        }

        // Creates the first segment's page, builds the remaining segments into it, then shows it from "from".
        async Task Go(Page from, Queue<string> segments, INavigationParameters parameters, bool isFirst)
        {
            var segment = segments.Dequeue();
            var p = Parameters(segment, parameters);
            var type = PageType(segment);
            if (from is MasterDetailPage md && md.Detail is NavigationPage detail && detail.GetType() == type
                && segments.Count > 0 && detail.RootPage?.GetType() == PageType(segments.Peek()))
            {
                var old = Leaf(detail);
                var removed = detail.Navigation.NavigationStack.Skip(1).Reverse().ToList();
                var rootParameters = Parameters(segments.Dequeue(), parameters);
                await detail.PopToRootAsync(false);
                Call<IInitialize>(detail.RootPage, a => a.Initialize(rootParameters));
                if (segments.Count > 0) await Go(detail.RootPage, segments, parameters, false);
                md.IsPresented = false;
                Call<INavigatedAware>(old, a => a.OnNavigatedFrom(rootParameters));
                Call<INavigatedAware>(detail.RootPage, a => a.OnNavigatedTo(rootParameters));
                removed.ForEach(Destroy);
                return;
            }

            var page = Create(type, segment.Split('?')[0]);
            Call<IInitialize>(page, a => a.Initialize(p));
            if (segments.Count > 0) await Go(page, segments, parameters, false);
            var previous = from == null ? Top(true) : Leaf(from);
            var replaced = new List<Page>();
            if (page is PopupPage popup)
                await PopupNavigation.Instance.PushAsync(popup);
            else if (from == null)
            {
                replaced.AddRange(PopupNavigation.Instance.PopupStack.Reverse().Append(Application.Current.MainPage));
                foreach (var shown in replaced.OfType<PopupPage>()) await PopupNavigation.Instance.RemovePageAsync(shown);
                Application.Current.MainPage = page;
            }
            else if (from is MasterDetailPage masterDetail && !Modal(p))
            {
                replaced.Add(masterDetail.Detail);
                masterDetail.Detail = page;
                masterDetail.IsPresented = false;
            }
            else if (from is NavigationPage navigationPage)
                await navigationPage.PushAsync(page, false);
            else if (from.Parent is NavigationPage && !(page is NavigationPage))
                await from.Navigation.PushAsync(page, false);
            else
                await from.Navigation.PushModalAsync(page, false);
            if (isFirst) Call<INavigatedAware>(previous, a => a.OnNavigatedFrom(p));
            Call<INavigatedAware>(page, a => a.OnNavigatedTo(p));
            replaced.ForEach(Destroy);
        }

        // "?useModalNavigation=true" on a segment pushes its page modally.
        static bool Modal(INavigationParameters parameters) =>
            parameters.ContainsKey("useModalNavigation") && Equals(parameters["useModalNavigation"]?.ToString(), "true");

        static INavigationParameters Parameters(string segment, INavigationParameters parameters)
        {
            var i = segment.IndexOf('?');
            var result = new NavigationParameters(i < 0 ? null : segment.Substring(i + 1));
            foreach (var kv in parameters) result.Add(kv.Key, kv.Value);
            return result;
        }

        Type PageType(string segment)
        {
            var name = segment.Split('?')[0];
            return _container.Pages.TryGetValue(name, out var type) ? type : throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
        }

        // Makes the page and wires its view model (registered, or Views.X -> ViewModels.XViewModel) with a service bound to the page.
        Page Create(Type type, string name)
        {
            var page = (Page)Activator.CreateInstance(type);
            if (page is NavigationPage navigationPage) navigationPage.Popped += (s, e) => SystemGoBack(e.Page);
            Names.Add(page, name);
            Wire(page);
            return page;
        }

        // ViewModelLocator.AutowireViewModel: a page built inside another page's XAML gets its view model the same way.
        internal static void Autowire(Page page) =>
            new PageNavigationService((UnityContainerExtension)((PrismApplication)Application.Current).Container, page).Wire(page);

        void Wire(Page page)
        {
            var type = page.GetType();
            if (!_container.ViewModels.TryGetValue(type, out var viewModel))
            {
                var vmName = type.FullName.Replace(".Views.", ".ViewModels.");
                viewModel = type.Assembly.GetType(vmName + (vmName.EndsWith("View") ? "Model" : "ViewModel"));
            }
            if (viewModel != null)
                page.BindingContext = _container.Container.Resolve(viewModel,
                    new DependencyOverride(typeof(INavigationService), new PageNavigationService(_container, page)));
        }

        internal static void Call<T>(Page page, Action<T> action)
        {
            if (page?.BindingContext is T aware) action(aware);
        }

        static Page Leaf(Page page) =>
            page is MasterDetailPage md ? Leaf(md.Detail) : page is NavigationPage np && np.CurrentPage != null ? Leaf(np.CurrentPage) : page;

        // The page the user sees: the top popup (when asked), else the top modal page or MainPage, down to its shown child.
        internal static Page Top(bool withPopups)
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (withPopups && popups.Count > 0) return popups[popups.Count - 1];
            var main = Application.Current?.MainPage;
            var modal = main?.Navigation.ModalStack;
            return Leaf(modal?.Count > 0 ? modal[modal.Count - 1] : main);
        }

        // "/" plus the registered names from the root down to this service's page; modal pages are marked.
        internal string UriPath()
        {
            var parts = new List<string>();
            var main = Application.Current?.MainPage;
            var modal = main?.Navigation.ModalStack ?? new List<Page>();
            var popups = PopupNavigation.Instance.PopupStack;
            for (var page = _page ?? Top(true); page != null;)
            {
                if (page.Parent is NavigationPage np)
                {
                    var stack = np.Navigation.NavigationStack;
                    for (var i = stack.ToList().IndexOf(page); i >= 0; i--) parts.Insert(0, Name(stack[i]));
                    page = np;
                }
                var m = modal.ToList().IndexOf(page);
                var u = page is PopupPage popup ? popups.ToList().IndexOf(popup) : -1;
                parts.Insert(0, Name(page) + (m >= 0 || u >= 0 ? "?useModalNavigation=true" : ""));
                page = page.Parent as Page
                    ?? (u > 0 ? popups[u - 1] : u == 0 ? Top(false) : m > 0 ? Leaf(modal[m - 1]) : m == 0 ? Leaf(main) : null);
            }
            return "/" + string.Join("/", parts);
        }

        static string Name(Page page) => Names.TryGetValue(page, out var name) ? name : page.GetType().Name;
    }
}
