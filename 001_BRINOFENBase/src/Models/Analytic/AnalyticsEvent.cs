/*
 * One analytics record: an event name, a key/value pair and a user-info key/value pair, passed to
 * IAnalytics.
 */
namespace BRINOFEN.Base.Models.Analytic
{
    public class AnalyticsEvent
    {
        public string EventName { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string UserInfoKey { get; set; }
        public string UserInfoValue { get; set; }
    }
}
