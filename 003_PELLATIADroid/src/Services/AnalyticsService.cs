/*
 * Sends app analytics to Firebase Analytics and fetches the instance from the application context
 * on every call. Each method maps an AnalyticsEvent onto a different event shape. LogCustomEvent
 * uses the event's own name, with Key and Value as one parameter. The push methods log fixed event
 * names (view_item, select_content, login and search), each with its own parameter keys. Apart
 * from LogCustomEvent, every method returns without logging when the values it checks are missing.
 */
using Android.OS;
using Firebase.Analytics;
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Services.Interfaces;

namespace PELLATIA.Droid.Services
{
    public class AnalyticsService : IAnalytics
    {
        public AnalyticsService()
        {

        }

        public void LogCustomEvent(AnalyticsEvent firebaseEvent)
        {
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
            var bundle = new Bundle();
            // There is no null check here, unlike the push methods. Key becomes the parameter name
            // and Value its value.
            bundle.PutString(firebaseEvent.Key, firebaseEvent.Value);
            firebaseAnalytics.LogEvent(firebaseEvent.EventName, bundle);
        }

        public void PushEvent(AnalyticsEvent firebaseEvent)
        {
            if (firebaseEvent.Key == null || firebaseEvent.Value == null)
            {
                return;
            }
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
            var bundle = new Bundle();
            bundle.PutString(firebaseEvent.Key, firebaseEvent.Value);
            // Example: Key product and Value 42 log view_item with the single parameter product =
            // 42.
            firebaseAnalytics.LogEvent("view_item", bundle);
        }

        public void PushNavigationEvent(AnalyticsEvent firebaseEvent)
        {
            if (firebaseEvent.Key == null || firebaseEvent.Value == null)
            {
                return;
            }

            var firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
            var bundle = new Bundle();
            // Key and Value are moved into the standard content_type and item_id parameters.
            bundle.PutString("content_type", firebaseEvent.Key);
            bundle.PutString("item_id", firebaseEvent.Value);
            firebaseAnalytics.LogEvent("select_content", bundle);
        }

        public void PushLoginEvent(AnalyticsEvent firebaseEvent)
        {
            if (firebaseEvent.Key == null || firebaseEvent.Value == null)
            {
                return;
            }

            var firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
            var bundle = new Bundle();

            // Here Key goes to item_id and Value to item_name.
            bundle.PutString("item_id", firebaseEvent.Key);
            bundle.PutString("item_name", firebaseEvent.Value);
            firebaseAnalytics.LogEvent("login", bundle);
        }

        public void PushSearchEvent(AnalyticsEvent firebaseEvent)
        {
            if (firebaseEvent.Key == null || firebaseEvent.Value == null)
            {
                return;
            }
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
            var bundle = new Bundle();

            // Key must be non-null for the check above to pass, but only Value is sent, as
            // search_term.
            bundle.PutString("search_term", firebaseEvent.Value);

            firebaseAnalytics.LogEvent("search", bundle);
        }

        public void SetUserProperty(AnalyticsEvent firebaseEvent)
        {
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
            // Only Value is checked, for null or empty. Key is used as the property name.
            if (string.IsNullOrEmpty(firebaseEvent.Value))
            {
                return;
            }
            
            firebaseAnalytics.SetUserProperty(firebaseEvent.Key, firebaseEvent.Value);
        }

        public void SetUserId(string userId)
        {
            // A null or empty id leaves any previously set user id in place.
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }
            
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
            firebaseAnalytics.SetUserId(userId);
        }
    }
}
