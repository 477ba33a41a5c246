/*
 * Extends the analytics async proxy so a bundle minimum, a cached-bundle maximum and a language
 * are fixed at construction, and stay settable later through public properties.
 */
using Nokia.Analytics;

namespace NetworkSetting
{
    public class AnalyticsHandleProxyOverride : AnalyticsHandleAsyncProxy
    {

        public AnalyticsHandleProxyOverride(int minBundleSize, string language)
            : base()
        {
            MinimumBundleSize = minBundleSize;
            // Without a maxBundles argument, the cache maximum is always zero.
            MaximumBundlesInCache = 0;
            ApplicationLanguage = language;
        }

         public AnalyticsHandleProxyOverride(int minBundleSize, int maxBundles, string language)
            : base()
        {
            MinimumBundleSize = minBundleSize;
            MaximumBundlesInCache = maxBundles;
            ApplicationLanguage = language;
        }
        public int MinimumBundleSize { get; set; }
        public int MaximumBundlesInCache { get; set; }
        public string ApplicationLanguage { get; set; }
    }
}
