// Stand-in for Prism.Forms / Prism.Unity.Forms (not served here): application base and the container over Unity.
using System;
using System.Collections.Generic;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<T>();
        void RegisterInstance<T>(T instance);
        // The name defaults to the view's class name.
        void RegisterForNavigation<TView>(string name = null) where TView : Page;
        void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page;
    }
}

namespace Prism.Unity
{
    class UnityContainerExtension : IContainerProvider, IContainerRegistry
    {
        internal readonly IUnityContainer Container = new UnityContainer();
        internal readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();
        internal readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();

        public object Resolve(Type type) => Container.Resolve(type);
        public void Register<TFrom, TTo>() where TTo : TFrom => Container.RegisterType<TFrom, TTo>();
        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => Container.RegisterSingleton<TFrom, TTo>();
        public void RegisterSingleton<T>() => Container.RegisterSingleton<T>();
        public void RegisterInstance<T>(T instance) => Container.RegisterInstance(instance);
        public void RegisterForNavigation<TView>(string name = null) where TView : Page => Pages[name ?? typeof(TView).Name] = typeof(TView);

        public void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page
        {
            RegisterForNavigation<TView>(name);
            ViewModels[typeof(TView)] = typeof(TViewModel);
        }
    }

    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; }
        protected INavigationService NavigationService { get; }

        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new UnityContainerExtension();
            Container = container;
            NavigationService = new PageNavigationService(container, null);
            container.RegisterInstance(NavigationService);
            container.RegisterInstance(Container);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            ModalPopped += (s, e) => PageNavigationService.SystemGoBack(e.Modal);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.Popped += (s, e) => { if (Current == this) PageNavigationService.SystemGoBack(e.Page); };
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
        protected abstract void OnInitialized();
    }
}
