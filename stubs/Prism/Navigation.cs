// Stand-in for Prism.Forms (not served here): navigation contracts and parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        object this[string key] { get; }
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters() { }

        // Reads a query string such as "a=1&b=2"; values stay strings.
        public NavigationParameters(string query)
        {
            if (string.IsNullOrEmpty(query)) return;
            foreach (var piece in (query.StartsWith("?") ? query.Substring(1) : query).Split('&'))
            {
                var i = piece.IndexOf('=');
                if (i >= 0) Add(Uri.UnescapeDataString(piece.Substring(0, i)), Uri.UnescapeDataString(piece.Substring(i + 1)));
            }
        }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));
        public bool ContainsKey(string key) => _entries.Exists(e => e.Key == key);
        public object this[string key] => _entries.Find(e => e.Key == key).Value;
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware { }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public static class INavigationServiceExtensions
    {
        public static string GetNavigationUriPath(this INavigationService navigationService) =>
            ((PageNavigationService)navigationService).UriPath();
    }
}
