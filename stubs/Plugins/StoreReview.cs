// Stand-in for Plugin.StoreReview (not served here): opens the store page through the platform.
using System;
using Xamarin.Forms;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewImplementation();
    }

    public interface IStoreReview
    {
        void OpenStoreReviewPage(string appId);
        void OpenStoreListing(string appId);
    }

    /// <summary>
    /// Each address is fixed to one store here; the plugin picks the store of the running platform.
    /// </summary>
    class StoreReviewImplementation : IStoreReview
    {
        public void OpenStoreReviewPage(string appId) => Device.OpenUri(new Uri($"itms-apps://itunes.apple.com/app/id{appId}?action=write-review"));
        public void OpenStoreListing(string appId) => Device.OpenUri(new Uri($"market://details?id={appId}"));
    }
}
