using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using System.Globalization;
using Nokia.Analytics;

using NetworkSetting.Resources;
using CellNative;
using NetworkSettingRPCClient;
using NetworkSetting.Utils;

namespace NetworkSetting
{
    public partial class App : Application
    {
        /// <summary>
        /// True only when the device reports exactly 1080x1920. It stays false if the property is
        /// missing.
        /// </summary>
        public bool IsResolutionFullHD = false;
        public static CDualCallSettingsViewModel _gViewModel = null;
        /// <summary>
        /// Created on first read. Assigning _gViewModel directly replaces what this getter returns.
        /// </summary>
        public static CDualCallSettingsViewModel gViewModel
        {
            get
            {
                if (_gViewModel == null)
                {
                    _gViewModel = new CDualCallSettingsViewModel();
                }
                return _gViewModel;
            }
        }

        /// <summary>
        /// Reset to false whenever uiccInfoPrt creates a new instance.
        /// </summary>
        public static bool prtInitialized = false;
        public static NetworkPlusCellularPRT.NetworkPlusCellUtilInterface _uiccInfoPrt = null;

        /// <summary>
        /// The constructor's whitelist step is the first access, so the instance exists before
        /// Application_Launching runs FindOSVersion.
        /// </summary>
        public static NetworkPlusCellularPRT.NetworkPlusCellUtilInterface uiccInfoPrt
        {          
                get
                {
                    if (_uiccInfoPrt == null)
                    {
                        _uiccInfoPrt = new NetworkPlusCellularPRT.NetworkPlusCellUtilInterface();
                        prtInitialized = false;
                    }
                    return _uiccInfoPrt;
                }
         }

        private static bool _useBlueRegisteryPath = false;
        
        /// <summary>
        /// Set by FindOSVersion, which runs on a launch and on an activation in a new process.
        /// </summary>
        public static bool UseBlueRegisteryPath
        {
            get { return App._useBlueRegisteryPath; }
            set
            {
                if (value != App._useBlueRegisteryPath)
                    App._useBlueRegisteryPath = value;
            }
        }

        public static bool serviceUpdated = false;
        public static bool serviceUpdateReturnedException = false;

        public static PhoneApplicationFrame RootFrame { get; private set; }

        public static CellNative.Cellcore Native { get; private set; }

        public static ClientWrapper RPCSearch { get; private set; }

        public float FullHDFontSizeMultiplier = 0.8f;

        /// <summary>
        /// Tag passed to every analytics call. Lifecycle handlers reset it to "AppScreen" before
        /// they log.
        /// </summary>
        public static string CurrentScreen = "";

        // Nokia Analytics
        string appName = "network+";
        string appVersion = "2.0";

        string appKey = "YOUR_ANALYTICS_APP_KEY";

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        /// 
        public App()
        {
            object value;
            // Older OS builds may not expose this property. TryGetValue then leaves
            // IsResolutionFullHD false.
            if (DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out value))
            {
                if ((Size)value == new Size(1080, 1920))
                {
                    IsResolutionFullHD = true;
                }
            }

            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Disable the application idle detection by setting the UserIdleDetectionMode property of the
                // application's PhoneApplicationService object to Disabled.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

            // Add initial Callerid whitelist
            AddInitialCallerIDWhiteList();

            // Set URI Mapper
            RootFrame.UriMapper = new NetworkSettingsUriMapper();

        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // These three steps run here and, when the process was not kept in the background, on
            // Activated. Native, RPCSearch and UseBlueRegisteryPath keep their values while the
            // process lives.
            FindOSVersion();

            InitializeCellcore();

            InitializeRPCClient();

            CurrentScreen = "AppScreen";

            // Minimum bundle size 5, language "en". This overload leaves the cache limit at 0.
            AnalyticsProxy = new AnalyticsHandleProxyOverride(5, "en");
            // Subscribe before BeginGetInstanceAsync so the construction notification cannot be
            // missed. Consent is set to Yes before Start, so the handle never starts without it.
            AnalyticsProxy.HandleConstructionNotification += (args) =>
            {
                AnalyticsProxy.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.ConsentResponseYes;
                AnalyticsProxy.Start(CurrentScreen);
            };

            AnalyticsHandle.BeginGetInstanceAsync(appKey, appName, appVersion, AnalyticsProxy);

        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // A new process was started for the app, so its launch steps have not run in it.
            if (!e.IsApplicationInstancePreserved)
            {
                FindOSVersion();
                InitializeCellcore();
                InitializeRPCClient();
            }

            CurrentScreen = "AppScreen";

            // Replaces any earlier proxy. Its handler calls Activate instead of Start.
            AnalyticsProxy = new AnalyticsHandleProxyOverride(5, "en");
            AnalyticsProxy.HandleConstructionNotification += (args) =>
            {
                AnalyticsProxy.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.ConsentResponseYes;
                AnalyticsHandle.Activate(CurrentScreen);
            };

            AnalyticsHandle.BeginGetInstanceAsync(appKey, appName, appVersion, AnalyticsProxy);
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {   
            CurrentScreen = "AppScreen";
            // Called on the static AnalyticsHandle, with no check that the proxy's Handle was
            // built.
            AnalyticsHandle.Deactivate(CurrentScreen);
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // Order: native layer, then RPC, then analytics. Each close step checks its own handle
            // first.
            CloseCellcore();

            CloseRPC();

            CurrentScreen = "AppScreen";
            AnalyticsProxy.Stop(CurrentScreen);
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Format order is Source, type name, Message, for example "from System.Windows:
            // NullReferenceException, message: ...". e.Handled is never set, so the runtime still
            // treats the exception as unhandled.
            Log(string.Format("Application_UnhandledException from {2}: {0}, message: {1}", e.ExceptionObject.GetType().Name, e.ExceptionObject.Message, e.ExceptionObject.Source));
            
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// Matches only these exact culture names. For example, "ar-EG" or "he" return false.
        /// </summary>
        public static bool IsRightToLeft()
        {
            string strCulture =  CultureInfo.CurrentUICulture.Name;

            if (strCulture == "ar-SA" ||
                strCulture == "he-IL" ||
                strCulture == "fa-IR")
            {
                return true;
            }

            return false;
        }

        #region Lumia specific WhiteList
        /// <summary>
        /// Runs in the constructor, so it runs on every process start, including reactivation after
        /// tombstoning. Entries are grouped by the country comments.
        /// </summary>
        private void AddInitialCallerIDWhiteList()
        {
            //Spain
            uiccInfoPrt.AddCallerIDWhiteList("112a2a52-9501-40f2-aee9-7ef585d50844");
            uiccInfoPrt.AddCallerIDWhiteList("96c898da-dd7b-4085-b537-a6edb2cb6586");
            //Portugal
            uiccInfoPrt.AddCallerIDWhiteList("ba567ddf-22e1-41fa-9607-f8e9de71a667");
            //Germany
            uiccInfoPrt.AddCallerIDWhiteList("64eedc0b-fc3d-4040-b783-2546ac0fb494");
            uiccInfoPrt.AddCallerIDWhiteList("177790f3-cb58-482f-843b-59f63a8b55b8");
            uiccInfoPrt.AddCallerIDWhiteList("d83e3c97-6d8c-4ecd-a38f-e96e733e593f");
            uiccInfoPrt.AddCallerIDWhiteList("5a145dd6-dc26-4124-bd2e-68ccbe8127f0");
            uiccInfoPrt.AddCallerIDWhiteList("e03005a1-47c7-43d2-8ee3-57313f5ece90");
            //Turkey
            uiccInfoPrt.AddCallerIDWhiteList("66cdc1fa-76fd-4eaa-951d-c6bb91f6da32");
            uiccInfoPrt.AddCallerIDWhiteList("9b3794c4-b812-407c-b1d2-09bba1b3c3a2");
            uiccInfoPrt.AddCallerIDWhiteList("6914ecae-ac49-4dc5-85dc-d3789049a208");
            //France
            uiccInfoPrt.AddCallerIDWhiteList("6bb30bcb-f22c-463f-8eec-dfbe29907e27");
            uiccInfoPrt.AddCallerIDWhiteList("3aaecb00-131a-4f5a-b07e-abcaba9b400f");
            //Belgium 
            uiccInfoPrt.AddCallerIDWhiteList("fdeed88e-e7e4-4092-bdb4-145f5f02e4ed");
        }
        #endregion

        /// <summary>
        /// Version test: 8.0 gives false, 8.10 and any 9.x or later give true. The PRT platform is
        /// set only in the older branch.
        /// </summary>
        private void FindOSVersion()
        {
            if ((Environment.OSVersion.Version.Minor >= 10 && Environment.OSVersion.Version.Major == 8) ||
                (Environment.OSVersion.Version.Major > 8))
            {
                UseBlueRegisteryPath = true;
                //Call NEW PRT Methods
            }
            else
            {
                UseBlueRegisteryPath = false;
                //CALL OLD PRT METHODS

                int osBuild = Environment.OSVersion.Version.Build;
                // Build 10177 or any build from 10181 up gives SBAW. Builds 10178 to 10180 fall
                // back to Mainline.
                if (osBuild >= 10181 || osBuild == 10177)
                    uiccInfoPrt.SetSwPlatformValue(NetworkPlusCellularPRT.SwPlatform.PlatformSBAW);

                else
                    uiccInfoPrt.SetSwPlatformValue(NetworkPlusCellularPRT.SwPlatform.PlatformMainline);
            }
        }

        /// <summary>
        /// If Factory returns null, nothing is configured and Native stays null. CloseCellcore
        /// relies on that null check.
        /// </summary>
        private void InitializeCellcore()
        {
            Native = Cellcore.Factory();
            if (Native != null)
            {
                // Initialize failures are swallowed. OS version and platform are still set
                // afterwards.
                try
                {
                    Native.Initialize();
                }
                catch (Exception)
                {
                }

                // Must stay in step with the version test in FindOSVersion.
                if ((Environment.OSVersion.Version.Minor >= 10 && Environment.OSVersion.Version.Major == 8) ||
                    (Environment.OSVersion.Version.Major > 8))
                    Native.SetOSVersionValue(OSVersion.OSDenali);
                else
                    Native.SetOSVersionValue(OSVersion.OSMango);

                int osBuild = Environment.OSVersion.Version.Build;
                // Unlike FindOSVersion, the platform is set here for every OS version.
                if (osBuild >= 10181 || osBuild == 10177)
                    Native.SetSwPlatformValue(SwPlatform.PlatformSBAW);
                else
                    Native.SetSwPlatformValue(SwPlatform.PlatformMainline);
            }
        }


        private void CloseCellcore()
        {
            if (Native != null)
            {
                Native.Shutdown();
            }
        }

        private void InitializeRPCClient()
        {
            // The handle may be invalid. CloseRPC checks isValidRPCHandle before closing.
            RPCSearch = ClientWrapper.InstanceInit();
        }

        private void CloseRPC()
        {
            if (RPCSearch != null && RPCSearch.isValidRPCHandle())
            {
                RPCSearch.close();
            }
        }

        public static void Log(string message)
        {
            // When ETW logging is off this does nothing. Callers still build their formatted
            // strings.
            if (EtwLogger.LoggingEnabled())
            {
                EtwLogger.Instance().WriteLogLine(message);
            }
        }

        // Initialize the phone application.
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the application frame but don't set it as RootVisual yet. This 
            // allows the splash screen to remain active until the application is ready to 
            // render.
             RootFrame = new TransitionFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            
            // Ensure we don't initialize again
            phoneApplicationInitialized = true;

            // Set the correct application language display
            RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        public static void UpdateService()
        {
            try
            {
                // On an exception serviceUpdated keeps its earlier value. Neither flag is ever
                // reset, so once true they stay true.
                serviceUpdated = MarketplaceUpdate.ServiceUpdater.ProcessServiceUpdates();
            }
            catch (Exception)
            {
                serviceUpdateReturnedException = true;
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        private bool _contentLoaded;

        // Do not add any additional code to this method
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/NetworkSetting;component/App.xaml", System.UriKind.Relative));
        }

        #endregion
    }
}
