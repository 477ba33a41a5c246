/*
 * Gives App two static helpers that send an analytics event tagged with CurrentScreen, writing it
 * to Log first; when the proxy's Handle is null, the event is only logged as missed.
 * AnalyticsProxy must be set beforehand, or either helper throws.
 */
using Nokia.Analytics;

namespace NetworkSetting
{
    public partial class App
    {
        /// <summary>
        /// Replaced with a new proxy on each launch and activation.
        /// </summary>
        public static AnalyticsHandleProxyOverride AnalyticsProxy { get; private set; }

        public static void AnalyticsUserLog(string eventId)
        {
            if (AnalyticsProxy.Handle != null)
            {
                Log(string.Format("NAC User Log: {0} : {1}", CurrentScreen, eventId));
                AnalyticsProxy.Handle.Logging.LogUserActivity(CurrentScreen, eventId);
            }
            else Log(string.Format("MISSED NAC User Log: {0} : {1}", CurrentScreen, eventId));
        }

        public static void AnalyticsDomainLog(string eventId)
        {
            if (AnalyticsProxy.Handle != null)
            {
                Log(string.Format("NAC Domain Log: {0} : {1}", CurrentScreen, eventId));
                AnalyticsProxy.Handle.Logging.LogDomainActivity(CurrentScreen, eventId);
            }
            else Log(string.Format("MISSED NAC Domain Log: {0} : {1}", CurrentScreen, eventId));
        }
   }
}
