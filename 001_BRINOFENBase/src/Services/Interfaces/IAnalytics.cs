using BRINOFEN.Base.Models.Analytic;

namespace BRINOFEN.Base.Services.Interfaces
{
    /// <summary>
    /// Analytics sink. SetUserId takes the id alone, and every other method takes an
    /// AnalyticsEvent, split by kind of event.
    /// </summary>
    public interface IAnalytics
    {
        void LogCustomEvent(AnalyticsEvent e);
        void PushEvent(AnalyticsEvent e);
        void PushNavigationEvent(AnalyticsEvent e);
        void PushLoginEvent(AnalyticsEvent e);
        void PushSearchEvent(AnalyticsEvent e);
        void SetUserProperty(AnalyticsEvent e);
        void SetUserId(string id);
    }
}
