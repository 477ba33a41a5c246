// Stand-in for the analytics service (Nokia.Analytics): hands the app a handle through its proxy
// and records each call; ANALYTICS_RECORD names a file that gets one line a call.
using System;
using System.IO;

namespace Nokia.Analytics
{
    public enum AnalyticsConsentStatus { ConsentResponseNo, ConsentResponseYes }

    public class AnalyticsSendStatusArgs : EventArgs { }

    public class AnalyticsConstructionArgs : EventArgs { }

    public delegate void HandleConstructionHandler(AnalyticsConstructionArgs args);

    public class AnalyticsPrivacyInfo
    {
        AnalyticsConsentStatus consent;
        public AnalyticsConsentStatus ApplicationSpecificConsent
        {
            get { return consent; }
            set { consent = value; AnalyticsHandle.Record("consent " + value); }
        }
    }

    public class AnalyticsLogging
    {
        public void LogUserActivity(string screen, string eventId) { AnalyticsHandle.Record("user " + screen + ": " + eventId); }
        public void LogDomainActivity(string screen, string eventId) { AnalyticsHandle.Record("domain " + screen + ": " + eventId); }
    }

    public class AnalyticsHandle
    {
        AnalyticsHandle() { PrivacyInfo = new AnalyticsPrivacyInfo(); Logging = new AnalyticsLogging(); }

        public AnalyticsPrivacyInfo PrivacyInfo { get; private set; }
        public AnalyticsLogging Logging { get; private set; }

        /// <summary>Builds the handle, gives it to the proxy and tells the proxy's subscribers.</summary>
        public static void BeginGetInstanceAsync(string appKey, string appName, string appVersion, AnalyticsHandleAsyncProxy proxy)
        {
            Record("instance " + appName + " " + appVersion);
            proxy.Handle = new AnalyticsHandle();
            proxy.RaiseConstruction();
        }

        public static void Activate(string screen) { Record("activate " + screen); }
        public static void Deactivate(string screen) { Record("deactivate " + screen); }

        internal static void Record(string line)
        {
            string path = Environment.GetEnvironmentVariable("ANALYTICS_RECORD");
            if (path != null) File.AppendAllText(path, line + Environment.NewLine);
        }
    }

    public class AnalyticsHandleAsyncProxy
    {
        public AnalyticsHandle Handle { get; internal set; }

        public event HandleConstructionHandler HandleConstructionNotification;

        internal void RaiseConstruction()
        {
            if (HandleConstructionNotification != null) HandleConstructionNotification(new AnalyticsConstructionArgs());
        }

        public void Start(string screen) { AnalyticsHandle.Record("start " + screen); }
        public void Stop(string screen) { AnalyticsHandle.Record("stop " + screen); }
    }
}
