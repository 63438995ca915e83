// Stand-in for Prism.Core (not served here): BindableBase.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            // Raises the event directly, unlike Prism, which goes through the overridable
            // OnPropertyChanged.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly Xamarin.Forms.BindableProperty AutowireViewModelProperty =
            Xamarin.Forms.BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: (view, _, value) => { if ((bool?)value == true) Navigation.PageNavigationService.Autowire((Xamarin.Forms.Page)view); });

        public static bool? GetAutowireViewModel(Xamarin.Forms.BindableObject view) => (bool?)view.GetValue(AutowireViewModelProperty);
        public static void SetAutowireViewModel(Xamarin.Forms.BindableObject view, bool? value) => view.SetValue(AutowireViewModelProperty, value);
    }
}
