using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using NetworkSetting.Resources;
using NetworkSetting.Utils;

using System.Windows.Threading;
using System.Runtime.Serialization.Json;
using System.Windows.Navigation;
using System.Threading.Tasks;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using Windows.System;

namespace NetworkSetting
{    
    public partial class DualCallSettingsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Filled by reference from App.gViewModel.RefreshVisibilities each time InitializeSetting
        /// runs on navigation.
        /// </summary>
        bool ShowCallWaiting;
        bool ShowCallForwarding;

        /// <summary>
        /// Becomes true once the SIM1 panel has been expanded and a network refresh queued, so
        /// later expansions skip the refresh. SmartDualStarted and InitializationFailedHandler set
        /// it back to false, so the next expansion reads the settings from the network again.
        /// </summary>
        bool sim1InfoInitialized = false;
        bool sim2InfoInitialized = false;

        /// <summary>
        /// True only while a PhoneNumber1 or PhoneNumber2 text box is open for keypad entry. During
        /// that time ApplicationBar.Buttons[0] is the OK button, not the pin button, so every
        /// handler that sets the pin button's enabled state checks this flag first.
        /// </summary>
        bool isKeyPadOpen = false;

        /// <summary>
        /// Counts Smart Dual result dialogs shown with a Retry button for the current choice.
        /// SmartDualSIMSettings_SelectionChanged resets it to 0 for a new choice; retries through
        /// the dialog do not reset it.
        /// </summary>
        int SDDialogRetryCounter = 0;

        /// <summary>
        /// One manager per page instance. Every network read, write and Smart Dual operation on
        /// this page goes through it, and its events drive the enabled state of the UI.
        /// </summary>
        DualNetworkManager mgr;
        

        /// <summary>
        /// One dialog instance reused for every Smart Dual result. Before each Show,
        /// SmartDualDoneHandler sets the two view model flags SmartDualDialogOkAndRetryButtons and
        /// SmartDualDialogOkButtonOnly, and those choose which buttons it offers.
        /// </summary>
        SmartDualDialog SmartDualMessageBoxWithRetry;

        /// <summary>
        /// Shown by SmartDualPrepFailed when preparation fails and the 4G case does not apply.
        /// </summary>
        MessageBoxPrompt SmartDualMessageBoxPrepFailed;

        /// <summary>
        /// Shared by the SIM-changed and SIM-removed prompts. Its OK event is wired to
        /// SIMChangedHandler, so pressing OK on either prompt runs SIMChanged.
        /// </summary>
        MessageBoxPrompt SIMChangedPrompt;

        /// <summary>
        /// Shown by ShowInitializationFailedPopUp, from both InitializationFailedHandler and
        /// StopProgressBar.
        /// </summary>
        MessageBoxPrompt OemCanInitializationFailedPrompt;

        /// <summary>
        /// Used for the read and change 4G error prompts, and for preparation failures while the
        /// data SIM is in LTE mode without VoLTE.
        /// </summary>
        Fail4GDialog NetworkErrorin4G;

        public DualCallSettingsPage()
        {

            // Must run first, because every later step touches named XAML elements such as
            // LayoutRoot, the arrow images and the setting controls.
            InitializeComponent();

            // On Full HD screens the fonts sized for 720 are scaled up once here. The constructor
            // is the only caller, so each page instance is scaled a single time.
            if ((Application.Current as App).IsResolutionFullHD)
            {
                ResizeFonts();
            }

            // Mirrors the whole layout for right-to-left languages.
            LayoutRoot.FlowDirection = App.IsRightToLeft() ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;

            // Initialize Tap Gesture Images for phone dark and light theme
            if ((Visibility)this.Resources["PhoneLightThemeVisibility"] == Visibility.Visible)
            {                
                // The light theme replaces the arrow images for both SIM panels; under the dark
                // theme the sources set in XAML stay in place.
                Sim1ArrowDown.Source = new BitmapImage(new Uri("/Images/Icons/network+_arrow_15.png", UriKind.RelativeOrAbsolute));
                Sim1ArrowUp.Source = new BitmapImage(new Uri("/Images/Icons/network+_arrow_16.png", UriKind.RelativeOrAbsolute));

                Sim2ArrowDown.Source = new BitmapImage(new Uri("/Images/Icons/network+_arrow_15.png", UriKind.RelativeOrAbsolute));
                Sim2ArrowUp.Source = new BitmapImage(new Uri("/Images/Icons/network+_arrow_16.png", UriKind.RelativeOrAbsolute));           
            }

            // Bindings on the page read from the shared view model, so state set by other pages or
            // by earlier instances of this page shows up here.
            DataContext = App.gViewModel;

            // Needs InitializeComponent to have built the XAML application bar, because it reads
            // Buttons[0].
            BuildLocalizedApplicationBar();

            //The view model is singleton so initializations can be done in ctor once
            if (!App.gViewModel.CallSettingsPageData.SmartDualControlInitialized)
            {
                // The view model outlives the page, so these lists and controls are built once,
                // and the flags stop later page instances from rebuilding them.
                App.gViewModel.InitializeSmartDualSettingList();
            }

            if (!App.gViewModel.CallSettingsPageData.PhoneNumberControlsInitialized)
            {
                App.gViewModel.InitializePhoneNumberControls();
            }

            App.Log("CallSettingsPage: Initialize NetworkManager");
            // Must exist before InitilizeAllEvents, which subscribes to its events, and before the
            // first Loaded, which routes SettingChanged to mgr.UpdateSetting.
            mgr = new DualNetworkManager();

            App.Log("SmartDialog constructor");
            // The dialogs are created before InitilizeAllEvents because
            // InitializeSmartDualDialogEvent subscribes to events on SmartDualMessageBoxWithRetry
            // and SIMChangedPrompt.
            SmartDualMessageBoxWithRetry = new SmartDualDialog();

            SmartDualMessageBoxPrepFailed = new MessageBoxPrompt();

            SIMChangedPrompt = new MessageBoxPrompt();

            OemCanInitializationFailedPrompt = new MessageBoxPrompt();

            NetworkErrorin4G = new Fail4GDialog();

            // Manager and dialog events are wired at construction. Control SettingChanged wiring
            // waits for the first Loaded, through InitilizeAllControls.
            this.InitilizeAllEvents();            
            this.Loaded += new RoutedEventHandler(this.InitilizeAllControls);

            // These subscriptions are removed only in StopEventListening, which runs when the page
            // is left by Back navigation.
            App.gViewModel.PromptUserForSIMChanges += new EventHandler(PromptUserForSIMChangesHandler);

            App.gViewModel.PromptUserForSIMRemoval += new EventHandler(PromptUserForSIMRemovalHandler);

            // The removal only matches a delegate with this page instance as its target, so a
            // repeat subscription from this instance is dropped; handlers of other page instances
            // are left in place.
            App.gViewModel.CallSettingsPageData.StopProgressBarFromTile -= new EventHandler(this.StopProgressBar);
            App.gViewModel.CallSettingsPageData.StopProgressBarFromTile += new EventHandler(this.StopProgressBar);
            
        }

        /// <summary>
        /// Multiplies each font size by the app's Full HD factor. Running it twice would compound
        /// the scaling, so only the constructor calls it.
        /// </summary>
        void ResizeFonts()
        {
            //Resize fonts from default 720 to 1080
            // Font Size - CallWaitingCtrlSIM1
            CallWaitingCtrlSIM1.CallWaitingHeader.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            // The call waiting control for SIM2 and the SIM2 forwarding header are not scaled
            // here; only the SIM1 controls listed below are.
            CallWaitingCtrlSIM1.CallWaitingStatus.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;

            // Font Size - Call Forwarding - SIM1
            this.CallForwardingHeaderSIM1.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardAllCallsCtrlSIM1.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardAllCallsCtrlSIM1.EnableForwarding.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardWhenNoAnswerCtrlSIM1.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardWhenNoAnswerCtrlSIM1.EnableForwarding.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardWhenBusyCtrlSIM1.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardWhenBusyCtrlSIM1.EnableForwarding.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardWhenUnreachableCtrlSIM1.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardWhenUnreachableCtrlSIM1.EnableForwarding.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;
            

            // Thickness is a struct, so the margin is copied, changed and assigned back; setting
            // Top on ContentPanel.Margin directly would not compile.
            Thickness currMargin = ContentPanel.Margin;
            // Moves the content down by 9 more pixels on Full HD screens.
            currMargin.Top += 9;
            ContentPanel.Margin = currMargin;
        }

        void InitilizeAllEvents()
        {
            // Each step subscribes handlers to mgr or to the dialogs. All of it has to be done
            // before the manager raises anything, which is why the constructor runs it right after
            // creating them.
            App.Log("InitilizeAllEvents");

            // The busy, done, Smart Dual and 4G steps remove a handler before adding it, so they
            // can run more than once. The checking, saving, error and success steps only add, so
            // running them again would call every control handler twice per event.
            this.InitilizeDualNetworkBusyEvent();
            this.InitilizeDualCheckingEvent();
            this.InitilizeDualSavingEvent();
            this.InitilizeDualNetworkErrorEvent();
            this.InitilizeDualSuccessEvent();
            this.InitilizeDualNetworkDoneEvent();

            this.InitilizeSmartDualEvents();
            this.InitializeSmartDualDialogEvent();

            this.InitializeSettingFailed4GDialogEvent();
        }

        /// <summary>
        /// Runs on the first Loaded only. Loaded fires again each time the page is returned to, and
        /// the SettingChanged subscriptions in the Initialize*Control methods have no matching
        /// removal, so a repeat would add another UpdateSetting call per change.
        /// </summary>
        void InitilizeAllControls(object sender, RoutedEventArgs e)
        {
            // Each Initialize*Control call sets the DualSettingKind a control stands for and
            // routes its SettingChanged to mgr.UpdateSetting.
            App.Log("InitilizeAllControls");
            // Removing the handler first means a Loaded that fires during this run cannot start a
            // second one.
            this.Loaded -= new RoutedEventHandler(this.InitilizeAllControls);

            // Initialize the CallWaiting 
            this.InitializeCallWaitingControl();
            this.InitializeForwardAllCallsControl();
            this.InitializeForwardWhenNoAnswerControl();
            this.InitializeForwardWhenBusyControl();
            this.InitializeForwardWhenUnreachableControl();
        }

        void InitializeSetting()
        {
            // Called from OnNavigatedTo on every arrival, so panel visibilities, the Smart Dual
            // panel, the states stored in isolated storage and the info text are rebuilt each time
            // the page is shown.
            App.gViewModel.RefreshVisibilities(ref ShowCallWaiting, ref ShowCallForwarding);
                        
            // RefreshSmartDualSIMPanel runs before UpdateSmartDualStatesFromIS, and
            // SetSmartDualInfoText runs last, after the states have been loaded.
            App.gViewModel.RefreshSmartDualSIMPanel();
            App.gViewModel.UpdateSmartDualStatesFromIS();
            App.gViewModel.SetSmartDualInfoText();

            App.Log("Initializing Settings");
        }

        void InitilizeDualNetworkBusyEvent()
        {
            // The handler is removed before it is added, so this can run again without
            // DualNetworkBusyHandler firing twice per event.
            App.Log("CallSettingsPage: Initialize InitilizeDualNetworkBusyEvent");
            mgr.DualNetworkBusy -= new EventHandler(DualNetworkBusyHandler);
            mgr.DualNetworkBusy += new EventHandler(DualNetworkBusyHandler);
        }

        void InitilizeDualCheckingEvent()
        {
            // Every control receives every DualChecking raise. The DualSettingEventArgs carry a
            // DualSettingKind, as the success lambdas below show, so each handler can tell which
            // setting the event is about.
            App.Log("CallSettingsPage: Initialize InitilizeDualCheckingEvent");
            // Initialize the CallWaiting checking event handler

            mgr.DualChecking += new DualSettingEventHandler(CallWaitingCtrlSIM1.CheckingHandler);

            // The order of subscription is the order the handlers run: the SIM1 controls first,
            // then the SIM2 controls.
            mgr.DualChecking += new DualSettingEventHandler(ForwardAllCallsCtrlSIM1.CheckingHandler);
            mgr.DualChecking += new DualSettingEventHandler(ForwardWhenNoAnswerCtrlSIM1.CheckingHandler);
            mgr.DualChecking += new DualSettingEventHandler(ForwardWhenBusyCtrlSIM1.CheckingHandler);
            mgr.DualChecking += new DualSettingEventHandler(ForwardWhenUnreachableCtrlSIM1.CheckingHandler);

            mgr.DualChecking += new DualSettingEventHandler(CallWaitingCtrlSIM2.CheckingHandler);

            mgr.DualChecking += new DualSettingEventHandler(ForwardAllCallsCtrlSIM2.CheckingHandler);
            mgr.DualChecking += new DualSettingEventHandler(ForwardWhenNoAnswerCtrlSIM2.CheckingHandler);
            mgr.DualChecking += new DualSettingEventHandler(ForwardWhenBusyCtrlSIM2.CheckingHandler);
            mgr.DualChecking += new DualSettingEventHandler(ForwardWhenUnreachableCtrlSIM2.CheckingHandler);           
        }


        void InitilizeDualSavingEvent()
        {
            // Saving events go to all ten controls, like the checking events above. There is no
            // removal before the add, so this must run only once per manager.
            App.Log("CallSettingsPage: Initialize InitilizeDualSavingEvent");
            //Initialize the CallWaiting saving event handler

            mgr.DualSaving += new DualSettingEventHandler(CallWaitingCtrlSIM1.SavingHandler);

            mgr.DualSaving += new DualSettingEventHandler(ForwardAllCallsCtrlSIM1.SavingHandler);
            mgr.DualSaving += new DualSettingEventHandler(ForwardWhenNoAnswerCtrlSIM1.SavingHandler);
            mgr.DualSaving += new DualSettingEventHandler(ForwardWhenBusyCtrlSIM1.SavingHandler);
            mgr.DualSaving += new DualSettingEventHandler(ForwardWhenUnreachableCtrlSIM1.SavingHandler);

            mgr.DualSaving += new DualSettingEventHandler(CallWaitingCtrlSIM2.SavingHandler);

            mgr.DualSaving += new DualSettingEventHandler(ForwardAllCallsCtrlSIM2.SavingHandler);
            mgr.DualSaving += new DualSettingEventHandler(ForwardWhenNoAnswerCtrlSIM2.SavingHandler);
            mgr.DualSaving += new DualSettingEventHandler(ForwardWhenBusyCtrlSIM2.SavingHandler);
            mgr.DualSaving += new DualSettingEventHandler(ForwardWhenUnreachableCtrlSIM2.SavingHandler);
        }

        void InitilizeDualNetworkErrorEvent()
        {
            // Every control gets every network error. Only the constructor subscribes these, once
            // per manager.
            App.Log("CallSettingsPage: Initialize InitilizeDualNetworkErrorEvent");

            // Initialize the CallWaiting network error event handler
            
            mgr.DualNetworkError += new DualSettingEventHandler(CallWaitingCtrlSIM1.ErrorHandler);

            mgr.DualNetworkError += new DualSettingEventHandler(ForwardAllCallsCtrlSIM1.ErrorHandler);
            mgr.DualNetworkError += new DualSettingEventHandler(ForwardWhenNoAnswerCtrlSIM1.ErrorHandler);
            mgr.DualNetworkError += new DualSettingEventHandler(ForwardWhenBusyCtrlSIM1.ErrorHandler);
            mgr.DualNetworkError += new DualSettingEventHandler(ForwardWhenUnreachableCtrlSIM1.ErrorHandler);

            mgr.DualNetworkError += new DualSettingEventHandler(CallWaitingCtrlSIM2.ErrorHandler);

            mgr.DualNetworkError += new DualSettingEventHandler(ForwardAllCallsCtrlSIM2.ErrorHandler);
            mgr.DualNetworkError += new DualSettingEventHandler(ForwardWhenNoAnswerCtrlSIM2.ErrorHandler);
            mgr.DualNetworkError += new DualSettingEventHandler(ForwardWhenBusyCtrlSIM2.ErrorHandler);
            mgr.DualNetworkError += new DualSettingEventHandler(ForwardWhenUnreachableCtrlSIM2.ErrorHandler);
        }

        void InitilizeDualSuccessEvent()
        {
            // The per-control success handlers run first, then a lambda per SIM that updates the
            // three conditional forwarding controls after a forward-all result.
            App.Log("CallSettingsPage: Initialize InitilizeDualSuccessEvent");

            // Initialize the setting success event handler

            mgr.DualSuccess += new DualSettingEventHandler(CallWaitingCtrlSIM1.SuccessHandler);

            mgr.DualSuccess += new DualSettingEventHandler(ForwardAllCallsCtrlSIM1.SuccessHandler);
            mgr.DualSuccess += new DualSettingEventHandler(ForwardWhenNoAnswerCtrlSIM1.SuccessHandler);
            mgr.DualSuccess += new DualSettingEventHandler(ForwardWhenBusyCtrlSIM1.SuccessHandler);
            mgr.DualSuccess += new DualSettingEventHandler(ForwardWhenUnreachableCtrlSIM1.SuccessHandler);
            // Runs after the SIM1 control handlers above. It acts only on ForwardAllCallsSIM1
            // results; any other DualSettingKind passes through unchanged.
            mgr.DualSuccess += new DualSettingEventHandler((object o, DualSettingEventArgs e) =>
            {
                if (e.DualSetting == DualSettingKind.ForwardAllCallsSIM1)
                {
                    // An empty or whitespace value means forward-all is off. Example: a success
                    // for ForwardAllCallsSIM1 with value "" expands No Answer, Busy and
                    // Unreachable for SIM1 and queues a refresh of those three.
                    if (string.IsNullOrWhiteSpace(e.DualSettingValue))
                    {
                        ForwardWhenNoAnswerCtrlSIM1.Minimize(false);
                        // Each IsMinimized flag on the manager is set together with its control,
                        // so the manager knows which settings are collapsed.
                        mgr.IsMinimizedForwardWhenNoAnswerSIM1 = false;
                        ForwardWhenBusyCtrlSIM1.Minimize(false);
                        mgr.IsMinimizedForwardWhenBusySIM1 = false;
                        ForwardWhenUnreachableCtrlSIM1.Minimize(false);
                        mgr.IsMinimizedForwardWhenUnreachableSIM1 = false;
                        // If a refresh is already running, no second one is started, and the three
                        // expanded controls keep the values they already had.
                        if (!mgr.IsRefreshing)
                        {
                            // BeginInvoke queues the refresh until this event's dispatch has
                            // finished, so mgr.Refresh is not started from inside its own
                            // DualSuccess raise.
                            Dispatcher.BeginInvoke(() =>
                            {
                                mgr.Refresh(new List<DualSettingKind>() { DualSettingKind.ForwardWhenNoAnswerSIM1, DualSettingKind.ForwardWhenBusySIM1, DualSettingKind.ForwardWhenUnreachableSIM1 });
                            });
                        }
                    }
                    else
                    {
                        // Any non-empty forward-all value collapses the three conditional controls
                        // and records this on the manager. No refresh is queued in this case.
                        ForwardWhenNoAnswerCtrlSIM1.Minimize(true);
                        mgr.IsMinimizedForwardWhenNoAnswerSIM1 = true;
                        ForwardWhenBusyCtrlSIM1.Minimize(true);
                        mgr.IsMinimizedForwardWhenBusySIM1 = true;
                        ForwardWhenUnreachableCtrlSIM1.Minimize(true);
                        mgr.IsMinimizedForwardWhenUnreachableSIM1 = true;
                    }
                }
            });
             
            mgr.DualSuccess += new DualSettingEventHandler(CallWaitingCtrlSIM2.SuccessHandler);

            mgr.DualSuccess += new DualSettingEventHandler(ForwardAllCallsCtrlSIM2.SuccessHandler);
            mgr.DualSuccess += new DualSettingEventHandler(ForwardWhenNoAnswerCtrlSIM2.SuccessHandler);
            mgr.DualSuccess += new DualSettingEventHandler(ForwardWhenBusyCtrlSIM2.SuccessHandler);
            mgr.DualSuccess += new DualSettingEventHandler(ForwardWhenUnreachableCtrlSIM2.SuccessHandler);
            // The same as the SIM1 lambda, for ForwardAllCallsSIM2 and the SIM2 conditional
            // controls.
            mgr.DualSuccess += new DualSettingEventHandler((object o, DualSettingEventArgs e) =>
            {
                if (e.DualSetting == DualSettingKind.ForwardAllCallsSIM2)
                {
                    if (string.IsNullOrWhiteSpace(e.DualSettingValue))
                    {
                        ForwardWhenNoAnswerCtrlSIM2.Minimize(false);
                        mgr.IsMinimizedForwardWhenNoAnswerSIM2 = false;
                        ForwardWhenBusyCtrlSIM2.Minimize(false);
                        mgr.IsMinimizedForwardWhenBusySIM2 = false;
                        ForwardWhenUnreachableCtrlSIM2.Minimize(false);
                        mgr.IsMinimizedForwardWhenUnreachableSIM2 = false;
                        if (!mgr.IsRefreshing)
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                // Refreshes the three SIM2 conditional settings once forward-all
                                // has been cleared, under the same IsRefreshing guard as SIM1.
                                mgr.Refresh(new List<DualSettingKind>() { DualSettingKind.ForwardWhenNoAnswerSIM2, DualSettingKind.ForwardWhenBusySIM2, DualSettingKind.ForwardWhenUnreachableSIM2 });
                            });
                        }
                    }
                    else
                    {
                        ForwardWhenNoAnswerCtrlSIM2.Minimize(true);
                        mgr.IsMinimizedForwardWhenNoAnswerSIM2 = true;
                        ForwardWhenBusyCtrlSIM2.Minimize(true);
                        mgr.IsMinimizedForwardWhenBusySIM2 = true;
                        ForwardWhenUnreachableCtrlSIM2.Minimize(true);
                        mgr.IsMinimizedForwardWhenUnreachableSIM2 = true;
                    }
                }
            });
        }

        void InitilizeDualNetworkDoneEvent()
        {
            // DualNetworkDone reverses what DualNetworkBusyHandler disables. Removing before
            // adding keeps exactly one subscription from this page.
            App.Log("CallSettingsPage: Initialize InitilizeDualNetworkDoneEvent");
            mgr.DualNetworkDone -= new EventHandler(HandleDualNetworkDoneEvent);
            mgr.DualNetworkDone += new EventHandler(HandleDualNetworkDoneEvent);
        }

        void HandleDualNetworkDoneEvent(object sender, EventArgs e)
        {
           // Enables the same set of controls, links, picker and additional-setting flag that
           // DualNetworkBusyHandler disables.
           App.Log("CallSettingsPage: HandleDualNetworkDoneEvent");           

            CallWaitingCtrlSIM1.IsEnabled = true;
            ForwardAllCallsCtrlSIM1.IsEnabled = true;
            ForwardWhenNoAnswerCtrlSIM1.IsEnabled = true;
            ForwardWhenBusyCtrlSIM1.IsEnabled = true;
            ForwardWhenUnreachableCtrlSIM1.IsEnabled = true;

            App.gViewModel.CallSettingsPageData.DCSListPickerEnable = true;
            App.gViewModel.CallSettingsPageData.SIM1LinkEnabled = true;
            App.gViewModel.CallSettingsPageData.SIM2LinkEnabled = true;

            App.gViewModel.CallSettingsPageData.IsAdditionalDualSettingEnable = true;

            CallWaitingCtrlSIM2.IsEnabled = true;
            ForwardAllCallsCtrlSIM2.IsEnabled = true;
            ForwardWhenNoAnswerCtrlSIM2.IsEnabled = true;
            ForwardWhenBusyCtrlSIM2.IsEnabled = true;
            ForwardWhenUnreachableCtrlSIM2.IsEnabled = true;

            // The explicit cast throws if Buttons[0] is not an ApplicationBarIconButton, so the
            // null check below only covers a null entry.
            ApplicationBarIconButton PinToStart = (ApplicationBarIconButton) this.ApplicationBar.Buttons[0];

            if (PinToStart != null)
            {
                // While the keypad is open, Buttons[0] is the OK button and keeps its state.
                if (!isKeyPadOpen)
                {
                    // The pin button is enabled only when no Smart Dual tile is pinned yet;
                    // IsTileCreated scans the active tiles on each call.
                    PinToStart.IsEnabled = !IsTileCreated();
                }
            }

            // Hides the progress bar that DualNetworkBusyHandler showed.
            ProgressBarManager.SetProgressBarVisibility(false);
        }

        void InitilizeSmartDualEvents()
        {
            // Wires the Smart Dual progress stages to SmartDualStarted, the two progress text
            // changes, SmartDualDoneHandler, and the initialization failure handler. Each is
            // removed before it is added.
            App.Log("CallSettingsPage: Initialize InitilizeSmartDualEvents");
            mgr.SmartDualStarted -= new EventHandler(SmartDualStartedHandler);
            mgr.SmartDualStarted += new EventHandler(SmartDualStartedHandler);

            mgr.AddingSmartDualSetting -= new EventHandler(AddingSmartDualSettingHandler);
            mgr.AddingSmartDualSetting += new EventHandler(AddingSmartDualSettingHandler);

            mgr.SmartDualPreparing -= new EventHandler(PreparingSmartDualHandler);
            mgr.SmartDualPreparing += new EventHandler(PreparingSmartDualHandler);

            mgr.SmartDualDone -= new EventHandler(SmartDualDoneHandler);
            mgr.SmartDualDone += new EventHandler(SmartDualDoneHandler);

            // OemCanInitializationFailed reports which operation failed through its args.
            // InitializationFailedHandler uses that to choose between reverting the Smart Dual
            // choice and collapsing the SIM panels.
            mgr.OemCanInitializationFailed -= new InitializationFailedHandler(InitializationFailedHandler);
            mgr.OemCanInitializationFailed += new InitializationFailedHandler(InitializationFailedHandler);
        }

        void InitializeSmartDualDialogEvent()
        {
            // Retry reapplies the latest choice and OK may revert it; the SIM-changed prompt's OK
            // runs SIMChanged. All three are removed before they are added.
            App.Log("CallSettingsPage: Initialize InitializeSmartDualDialogEvent");
            SmartDualMessageBoxWithRetry.SmartDualDialogRetry -= new EventHandler(SetSmartDualFromRetryHandler);
            SmartDualMessageBoxWithRetry.SmartDualDialogRetry += new EventHandler(SetSmartDualFromRetryHandler);

            SmartDualMessageBoxWithRetry.SmartDualDialogOk -= new EventHandler(SmartDualOkHandler);
            SmartDualMessageBoxWithRetry.SmartDualDialogOk += new EventHandler(SmartDualOkHandler);

            SIMChangedPrompt.MessageBoxPromptOk -= new EventHandler(SIMChangedHandler);
            SIMChangedPrompt.MessageBoxPromptOk += new EventHandler(SIMChangedHandler);

        }

        void InitializeSettingFailed4GDialogEvent()
        {
            // Initialize the 4G setting error event handler
            mgr.ReadingNetworkErrorin4G -= new EventHandler(PromptUserReadingNetworErrorin4G);
            mgr.ReadingNetworkErrorin4G += new EventHandler(PromptUserReadingNetworErrorin4G);

            mgr.SettingNetworkErrorin4G -= new EventHandler(PromptUserSettingNetworErrorin4G);
            mgr.SettingNetworkErrorin4G += new EventHandler(PromptUserSettingNetworErrorin4G);
        }

        void InitializeCallWaitingControl()
        {
            App.Log("CallSettingsPage: Initialize InitializeCallWaitingControl");
            // The kind set here tells each control which setting it represents, for both SIMs.
            CallWaitingCtrlSIM1.Setting = DualSettingKind.CallWaitingSIM1;

            CallWaitingCtrlSIM2.Setting = DualSettingKind.CallWaitingSIM2;

            // A user change on either call waiting control goes straight to mgr.UpdateSetting.
            // There is no matching removal, so this must run only once per page instance.
            CallWaitingCtrlSIM1.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
            CallWaitingCtrlSIM2.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
        }

        void InitializeForwardAllCallsControl()
        {
            App.Log("CallSettingsPage: Initialize ForwardAllCallsControl");
            // Each forwarding control gets its label text, the page's application bar and its
            // DualSettingKind before the change handler is attached.
            ForwardAllCallsCtrlSIM1.EnableForwarding.Content = AppResources.NwwpNetworkForwardAllCallsTitleText;
            ForwardAllCallsCtrlSIM1.AppBar = ApplicationBar;
            ForwardAllCallsCtrlSIM1.Setting = DualSettingKind.ForwardAllCallsSIM1;

            // User edits are sent to the manager. EnsureVisibility scrolls the page so the
            // control's list picker can be seen; it is removed before it is added so there is one
            // scroll per request.
            ForwardAllCallsCtrlSIM1.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
            ForwardAllCallsCtrlSIM1.EnsureVisibility -= new EventHandler(ListPicker_EnsureVisible);
            ForwardAllCallsCtrlSIM1.EnsureVisibility += new EventHandler(ListPicker_EnsureVisible);

            ForwardAllCallsCtrlSIM2.EnableForwarding.Content = AppResources.NwwpNetworkForwardAllCallsTitleText;
            ForwardAllCallsCtrlSIM2.AppBar = ApplicationBar;
            ForwardAllCallsCtrlSIM2.Setting = DualSettingKind.ForwardAllCallsSIM2;

            ForwardAllCallsCtrlSIM2.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
            ForwardAllCallsCtrlSIM2.EnsureVisibility -= new EventHandler(ListPicker_EnsureVisible);
            ForwardAllCallsCtrlSIM2.EnsureVisibility += new EventHandler(ListPicker_EnsureVisible);
        }

        void InitializeForwardWhenNoAnswerControl()
        {
            App.Log("CallSettingsPage: Initialize ForwardWhenNoAnswerControl");
            // The No Answer controls follow the same setup as forward-all, with their own label
            // and setting kinds.
            ForwardWhenNoAnswerCtrlSIM1.EnableForwarding.Content = AppResources.NwwpNetworkWhenDontAnswerOptionText;

            ForwardWhenNoAnswerCtrlSIM1.AppBar = ApplicationBar;
            ForwardWhenNoAnswerCtrlSIM1.Setting = DualSettingKind.ForwardWhenNoAnswerSIM1;

            ForwardWhenNoAnswerCtrlSIM1.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
            ForwardWhenNoAnswerCtrlSIM1.EnsureVisibility -= new EventHandler(ListPicker_EnsureVisible);
            ForwardWhenNoAnswerCtrlSIM1.EnsureVisibility += new EventHandler(ListPicker_EnsureVisible);

            ForwardWhenNoAnswerCtrlSIM2.EnableForwarding.Content = AppResources.NwwpNetworkWhenDontAnswerOptionText;

            ForwardWhenNoAnswerCtrlSIM2.AppBar = ApplicationBar;
            ForwardWhenNoAnswerCtrlSIM2.Setting = DualSettingKind.ForwardWhenNoAnswerSIM2;

            ForwardWhenNoAnswerCtrlSIM2.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
            ForwardWhenNoAnswerCtrlSIM2.EnsureVisibility -= new EventHandler(ListPicker_EnsureVisible);
            ForwardWhenNoAnswerCtrlSIM2.EnsureVisibility += new EventHandler(ListPicker_EnsureVisible);
        }

        void InitializeForwardWhenUnreachableControl()
        {
            App.Log("CallSettingsPage: Initialize ForwardWhenUnreachableControl");
            // The Unreachable controls follow the same setup, with the out-of-reach label.
            ForwardWhenUnreachableCtrlSIM1.EnableForwarding.Content = AppResources.NwwpNetworkWhenOutOfReachOptionText;

            ForwardWhenUnreachableCtrlSIM1.AppBar = ApplicationBar;
            ForwardWhenUnreachableCtrlSIM1.Setting = DualSettingKind.ForwardWhenUnreachableSIM1;

            ForwardWhenUnreachableCtrlSIM1.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
            ForwardWhenUnreachableCtrlSIM1.EnsureVisibility -= new EventHandler(ListPicker_EnsureVisible);
            ForwardWhenUnreachableCtrlSIM1.EnsureVisibility += new EventHandler(ListPicker_EnsureVisible);

            ForwardWhenUnreachableCtrlSIM2.EnableForwarding.Content = AppResources.NwwpNetworkWhenOutOfReachOptionText;

            ForwardWhenUnreachableCtrlSIM2.AppBar = ApplicationBar;
            ForwardWhenUnreachableCtrlSIM2.Setting = DualSettingKind.ForwardWhenUnreachableSIM2;

            ForwardWhenUnreachableCtrlSIM2.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
            ForwardWhenUnreachableCtrlSIM2.EnsureVisibility -= new EventHandler(ListPicker_EnsureVisible);            
            ForwardWhenUnreachableCtrlSIM2.EnsureVisibility += new EventHandler(ListPicker_EnsureVisible);            
        }

        void InitializeForwardWhenBusyControl()
        {
            App.Log("CallSettingsPage: Initialize InitializeForwardWhenBusyControl");
            // The Busy controls follow the same setup, with the busy label.
            ForwardWhenBusyCtrlSIM1.EnableForwarding.Content = AppResources.NwwpNetworkWhenBusyOptionText;

            ForwardWhenBusyCtrlSIM1.AppBar = ApplicationBar;
            ForwardWhenBusyCtrlSIM1.Setting = DualSettingKind.ForwardWhenBusySIM1;

            ForwardWhenBusyCtrlSIM1.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
            ForwardWhenBusyCtrlSIM1.EnsureVisibility -= new EventHandler(ListPicker_EnsureVisible);
            ForwardWhenBusyCtrlSIM1.EnsureVisibility += new EventHandler(ListPicker_EnsureVisible);

            ForwardWhenBusyCtrlSIM2.EnableForwarding.Content = AppResources.NwwpNetworkWhenBusyOptionText;

            ForwardWhenBusyCtrlSIM2.AppBar = ApplicationBar;
            ForwardWhenBusyCtrlSIM2.Setting = DualSettingKind.ForwardWhenBusySIM2; 

            ForwardWhenBusyCtrlSIM2.SettingChanged += new DualSettingEventHandler(mgr.UpdateSetting);
            ForwardWhenBusyCtrlSIM2.EnsureVisibility -= new EventHandler(ListPicker_EnsureVisible);
            ForwardWhenBusyCtrlSIM2.EnsureVisibility += new EventHandler(ListPicker_EnsureVisible);
        }

        
        private void PromptUserReadingNetworErrorin4G(object sender, EventArgs e)
        {
            // Used when a read fails in 4G mode; it takes only a title and a close button, with no
            // message body.
            string title = AppResources.NwwpNetworkUseOnly3GDialogReadTitleText;
            string ok = AppResources.NwwpNetworkDialogCloseButtonText;
            NetworkErrorin4G.Show(this, title, ok);
        }

        private void PromptUserSettingNetworErrorin4G(object sender, EventArgs e)
        {
            // The same dialog, titled for a failed change; SmartDualPrepFailed shows it with this
            // title as well.
            string title = AppResources.NwwpNetworkUseOnly3GDialogChangeTitleText;
            string ok = AppResources.NwwpNetworkDialogCloseButtonText;
            NetworkErrorin4G.Show(this, title, ok);
        }

        void DualNetworkBusyHandler(object sender, EventArgs e)
        {
            // Disables every setting control on both SIMs, the SIM links, the Smart Dual picker
            // and the additional-setting link while the manager works, so no second request can
            // start. HandleDualNetworkDoneEvent undoes all of it.
            CallWaitingCtrlSIM1.IsEnabled = false;
            ForwardAllCallsCtrlSIM1.IsEnabled = false;
            ForwardWhenNoAnswerCtrlSIM1.IsEnabled = false;
            ForwardWhenBusyCtrlSIM1.IsEnabled = false;
            ForwardWhenUnreachableCtrlSIM1.IsEnabled = false;

            App.gViewModel.CallSettingsPageData.DCSListPickerEnable = false;
            App.gViewModel.CallSettingsPageData.SIM1LinkEnabled = false;
            App.gViewModel.CallSettingsPageData.SIM2LinkEnabled = false;

            App.gViewModel.CallSettingsPageData.IsAdditionalDualSettingEnable = false;

            CallWaitingCtrlSIM2.IsEnabled = false;
            ForwardAllCallsCtrlSIM2.IsEnabled = false;
            ForwardWhenNoAnswerCtrlSIM2.IsEnabled = false;
            ForwardWhenBusyCtrlSIM2.IsEnabled = false;
            ForwardWhenUnreachableCtrlSIM2.IsEnabled = false;            

            ApplicationBarIconButton PinToStart = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];

            // While the keypad is open, Buttons[0] is its OK button, which the done handler leaves
            // as it is.
            if (PinToStart != null && !isKeyPadOpen)
            {
                PinToStart.IsEnabled = false;
            }

            // The progress bar stays up until the done event, the Smart Dual done event, an
            // initialization failure, or StopProgressBar hides it.
            ProgressBarManager.SetProgressBarVisibility(true);
        }

        void SmartDualStartedHandler(object sender, EventArgs e)
        {
            // The only caller of SmartDualStarted.
            SmartDualStarted();
        }

        void PreparingSmartDualHandler(object sender, EventArgs e)
        {
            // The progress bar text follows the Smart Dual stages: preparing, then activating.
            // SmartDualDoneHandler clears it at the end.
            ProgressBarManager.SetProgressBarText(AppResources.NwwpNetworkDualSIMPreparingSettingsText);
        }

        void AddingSmartDualSettingHandler(object sender, EventArgs e)
        {
            ProgressBarManager.SetProgressBarText(AppResources.NwwpNetworkDualSIMActivatingSettingsText);
        }

        void SmartDualStarted()
        {            
            // Collapses both SIM panels and disables their links and the picker while a Smart Dual
            // change runs.
            App.gViewModel.CallSettingsPageData.DCSListPickerEnable = false;

            SIM1Items.Visibility = Visibility.Collapsed;
            Sim1ArrowDown.Visibility = Visibility.Visible;
            Sim1ArrowUp.Visibility = Visibility.Collapsed;

            App.gViewModel.CallSettingsPageData.SIM1LinkEnabled = false;
            // With the flag false, the next expansion of each SIM panel reads fresh values from
            // the network after the Smart Dual change.
            sim1InfoInitialized = false;
            // Clearing the keypad flag lets the done handler set Buttons[0] from the tile state
            // afterwards.
            isKeyPadOpen = false;

            SIM2Items.Visibility = Visibility.Collapsed;
            Sim2ArrowDown.Visibility = Visibility.Visible;
            Sim2ArrowUp.Visibility = Visibility.Collapsed;

            App.gViewModel.CallSettingsPageData.SIM2LinkEnabled = false;
            sim2InfoInitialized = false;

            ApplicationBarIconButton PinToStart = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];

            if (PinToStart != null)
            {
                // The pin button is disabled here without checking the keypad flag.
                // SmartDualDoneHandler enables it again if no tile is pinned.
                PinToStart.IsEnabled = false;
            }           

            App.gViewModel.CallSettingsPageData.IsAdditionalDualSettingEnable = false;

            ProgressBarManager.SetProgressBarVisibility(true);
        }

        void SmartDualDoneHandler(object sender, EventArgs e)
        {
            // Stays false on the preparation-failure path, so SmartDualDialog4Gtext is set to
            // false in that case.
            bool show4G = false;
            App.gViewModel.SetSmartDualInfoText();
            // When preparation failed, the prep-failure prompt is shown and the selection returns
            // to PreviousSmartForwardListIndex, in both the state and the picker index. The result
            // dialog with retry is not shown on this path.
            if (!App.gViewModel.CallSettingsPageData.SmartDualPreperationSucceeded)
            {
                SmartDualPrepFailed();
                App.gViewModel.SetSmartDualState((SmartDualSettingChoice)App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex);
                App.gViewModel.CallSettingsPageData.SmartForwardListIndex = App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex;
            }
            else
            {
                if (App.gViewModel.CallSettingsPageData.AllSettingsFailed())
                {                    
                    // When every setting failed, the revert is postponed: SmartDualOkHandler
                    // applies it when the user presses OK in the result dialog.
                    App.gViewModel.CallSettingsPageData.SmartDualSettingFailedRevertBack = true;
                }

                // fetch results of divert removal, or setting cmd
                if (App.gViewModel.CallSettingsPageData.LatestSmartDual == NetworkSettingConstants.INDEX_SD_OFF)
                {
                    show4G = !App.gViewModel.CallSettingsPageData.SmartDualRemovalSucceeded;                    
                }
                else
                {
                    show4G = !App.gViewModel.CallSettingsPageData.SmartDualSettingSucceeded;

                    if (show4G)
                    {
                        App.AnalyticsDomainLog("Smart Dual Setting activation was not entirely successful");
                    }
                    else
                    {
                        App.AnalyticsDomainLog("Smart Dual Setting was truned on successfully");
                    }
                }

                // A Retry button is offered while fewer than three retry dialogs have been shown
                // for this choice. Example: the counter goes 0, 1, 2 across three failed attempts,
                // each with Retry; a fourth failure shows OK only. A success shows OK only as
                // well.
                if (SDDialogRetryCounter < 3 && show4G != false)
                {
                    String title = AppResources.NwwpNetworkDualSIMInfoDialogTitleText;

                    // These two flags pick the dialog's buttons and must be set before Show.
                    App.gViewModel.CallSettingsPageData.SmartDualDialogOkAndRetryButtons = true;
                    App.gViewModel.CallSettingsPageData.SmartDualDialogOkButtonOnly = false;

                    App.Log("Show dialog with ok and retry buttons");
                    SmartDualMessageBoxWithRetry.Show(this, title);
                    SDDialogRetryCounter++;
                }
                else
                {
                    String title = AppResources.NwwpNetworkDualSIMInfoDialogTitleText;

                    App.gViewModel.CallSettingsPageData.SmartDualDialogOkAndRetryButtons = false;
                    App.gViewModel.CallSettingsPageData.SmartDualDialogOkButtonOnly = true;

                    App.Log("Show dialog with only ok button");
                    SmartDualMessageBoxWithRetry.Show(this, title);
                }
            }
            
            // The 4G text flag is stored before SetFinalSDdialogVerdict runs, so the final verdict
            // can use it.
            App.gViewModel.CallSettingsPageData.SmartDualDialog4Gtext = show4G;
            App.gViewModel.CallSettingsPageData.SetFinalSDdialogVerdict();

            // Re-enables the SIM links, the picker and the additional-setting link that
            // SmartDualStarted disabled.
            App.gViewModel.CallSettingsPageData.SIM1LinkEnabled = true;
            App.gViewModel.CallSettingsPageData.SIM2LinkEnabled = true;
            App.gViewModel.CallSettingsPageData.DCSListPickerEnable = true;

            App.gViewModel.CallSettingsPageData.IsAdditionalDualSettingEnable = true;

            // Clears the stage text that the preparing and activating handlers set.
            ProgressBarManager.SetProgressBarText("");
            ProgressBarManager.SetProgressBarVisibility(false);

            ApplicationBarIconButton PinToStart = (ApplicationBarIconButton) this.ApplicationBar.Buttons[0];

            if (PinToStart != null)
            {
                // Buttons[0] is set from the tile state only when it is the pin button, that is,
                // when the keypad is closed.
                if (!isKeyPadOpen)
                {
                    PinToStart.IsEnabled = !IsTileCreated();
                }
            }
        }

        void SetSmartDualFromRetryHandler(object sender, EventArgs e)
        {
            // Reapplies the most recent choice. Passing false for allowNavigation means a missing
            // phone number does nothing instead of opening the number page again. Nothing happens
            // while a number is still awaited.
            if (!App.gViewModel.CallSettingsPageData.SmartDualWaitingForNumber)
            {
                HandleSmartDualSimSettingChange(App.gViewModel.CallSettingsPageData.LatestSmartDual, false);
            }            
        }

        void SmartDualOkHandler(object sender, EventArgs e)
        {
            // Reverts to the choice before the change when SmartDualDoneHandler found that every
            // setting failed. The flag is then cleared, so a later OK does not revert again.
            if (App.gViewModel.CallSettingsPageData.SmartDualSettingFailedRevertBack)
            {
                App.gViewModel.SetSmartDualState((SmartDualSettingChoice)App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex);
                App.gViewModel.CallSettingsPageData.SmartForwardListIndex = App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex;
                App.gViewModel.CallSettingsPageData.SmartDualSettingFailedRevertBack = false;
            }
        }

        void SIMChangedHandler(object sender, EventArgs e)
        {
            // The only path here is the OK button of SIMChangedPrompt; OnNavigatedTo calls
            // SIMChanged directly.
            SIMChanged();
        }

        void SIMChanged()
        {
            // The three checks below react to which SIM is different or was removed since Smart
            // Dual was last used.
            List<DualSettingKind> RemovableList = new List<DualSettingKind>();

            // Only SIM1 is different or removed, and SIM2 is the same: the removal list is built
            // for SIM2, the SIM still in place, from the mode stored in the registry.
            if ((App.gViewModel.CallSettingsPageData.DifferentSIM1InUse && !App.gViewModel.CallSettingsPageData.DifferentSIM2InUse)
                || (App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM1InSDIsRemoved && !App.gViewModel.CallSettingsPageData.DifferentSIM2InUse))
            {
                // Read before Smart Dual is turned off below, so the list reflects the mode that
                // was stored when this method started.
                int currentChoice = App.uiccInfoPrt.ReadSmartDualFromRegistry();
                RemovableList = GetRemovableSettingListSIMChanged(currentChoice, 2);
                // All new SIM will turned off in initialization, even others aren't different
                App.gViewModel.SetSmartDualState(SmartDualSettingChoice.SmartDualOff);
                App.gViewModel.CallSettingsPageData.SmartForwardListIndex = NetworkSettingConstants.INDEX_SD_OFF;
                
                // Only a removal list is sent; the preparation and addition lists are empty.
                // BeginInvoke queues the call until the current handler has finished.
                Dispatcher.BeginInvoke(() =>
                {
                    mgr.SmartDualHandler(new List<DualSettingKind>(), RemovableList, new List<DualSettingKind>());
                });
            }

            // The mirror case: only SIM2 is different or removed, so the list is built for SIM1.
            if ((!App.gViewModel.CallSettingsPageData.DifferentSIM1InUse && App.gViewModel.CallSettingsPageData.DifferentSIM2InUse)
                || (!App.gViewModel.CallSettingsPageData.DifferentSIM1InUse && App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM2InSDIsRemoved))
            {
                int currentChoice = App.uiccInfoPrt.ReadSmartDualFromRegistry();
                RemovableList = GetRemovableSettingListSIMChanged(currentChoice, 1);

                // All new SIM will turned off in initialization, even others aren't different
                App.gViewModel.SetSmartDualState(SmartDualSettingChoice.SmartDualOff);
                App.gViewModel.CallSettingsPageData.SmartForwardListIndex = NetworkSettingConstants.INDEX_SD_OFF;
                
                Dispatcher.BeginInvoke(() =>
                {
                    mgr.SmartDualHandler(new List<DualSettingKind>(), RemovableList, new List<DualSettingKind>());
                });
            }

            // Both SIMs are different, or both were removed. No removal is sent to the network;
            // the manager's states are reset and the off state is saved to isolated storage.
            if ((App.gViewModel.CallSettingsPageData.DifferentSIM1InUse && App.gViewModel.CallSettingsPageData.DifferentSIM2InUse)
                || (App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM1InSDIsRemoved && App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM2InSDIsRemoved))
            {
                App.gViewModel.SetSmartDualState(SmartDualSettingChoice.SmartDualOff);
                App.gViewModel.CallSettingsPageData.SmartForwardListIndex = NetworkSettingConstants.INDEX_SD_OFF;

                // Runs after the state is set to off and before it is saved, so the saved states
                // match the reset.
                mgr.ResetStates();

                App.gViewModel.SaveSmartDualSettingStatesInIS();
                App.gViewModel.SetSmartDualInfoText();
            }
        }

        void PromptUserForSIMChangesHandler(object sender, EventArgs e)
        {
            // Shown through SIMChangedPrompt, so pressing OK runs SIMChanged.
            String title = AppResources.NwwpNetworkChangedSIMDialogTitleText;
            String message = AppResources.NwwpNetworkChangedSIMDialogText;
            String ok = AppResources.NwwpNetworkDialogOkButtonText;
            SIMChangedPrompt.Show(this, title, message, ok);
        }

        void PromptUserForSIMRemovalHandler(object sender, EventArgs e)
        {
            // Uses the same prompt instance, so OK on the removal message also runs SIMChanged.
            String title = AppResources.NwwpNetworkRemovedSIMDialogTitleText;
            String message = AppResources.NwwpNetworkSmartDualSIMTurnedOffText;
            String ok = AppResources.NwwpNetworkDialogOkButtonText;
            SIMChangedPrompt.Show(this, title, message, ok);
        }

        void InitializationFailedHandler(object sender, InitializationFailedEventArgs e)
        {
            // Revert back to old setting if revert is needed
            if (e.settingOperation == SettingOperation.SmartDual)
            {
                App.gViewModel.SetSmartDualState((SmartDualSettingChoice)App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex);
                App.gViewModel.CallSettingsPageData.SmartForwardListIndex = App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex;
            }

            // A failed refresh or update collapses both SIM panels and disables their links and
            // the picker. Clearing the initialized flags makes the next expansion refresh again.
            if (e.settingOperation == SettingOperation.Refresh || e.settingOperation == SettingOperation.Update)
            {
                SIM1Items.Visibility = Visibility.Collapsed;
                Sim1ArrowDown.Visibility = Visibility.Visible;
                Sim1ArrowUp.Visibility = Visibility.Collapsed;

                App.gViewModel.CallSettingsPageData.SIM1LinkEnabled = false;
                sim1InfoInitialized = false;
                isKeyPadOpen = false;

                SIM2Items.Visibility = Visibility.Collapsed;
                Sim2ArrowDown.Visibility = Visibility.Visible;
                Sim2ArrowUp.Visibility = Visibility.Collapsed;

                App.gViewModel.CallSettingsPageData.SIM2LinkEnabled = false;
                sim2InfoInitialized = false;

                App.gViewModel.CallSettingsPageData.DCSListPickerEnable = false;
            }

            // Runs for every failed operation kind, so the additional setting link and the
            // progress bar recover even if neither branch above ran.
            App.gViewModel.CallSettingsPageData.IsAdditionalDualSettingEnable = true;
            ProgressBarManager.SetProgressBarVisibility(false);

            ApplicationBarIconButton PinToStart = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];

            if (PinToStart != null)
            {
                if (!isKeyPadOpen)
                {
                    PinToStart.IsEnabled = !IsTileCreated();
                }
            }

            // The failure popup is shown last, after the UI state has been restored.
            ShowInitializationFailedPopUp();
        }

        private void ShowInitializationFailedPopUp()
        {
            // Error title, message and OK text for a failed initialization; called from
            // InitializationFailedHandler and from StopProgressBar.
            String title = AppResources.NwwpNetworkDualSIMDialogErrorTitleText;
            String message = AppResources.NwwpNetworkDualSIMDialogErrorInitialiseText;
            String ok = AppResources.NwwpNetworkDialogOkButtonText;
            OemCanInitializationFailedPrompt.Show(this, title, message, ok);
        }


        void SmartDualPrepFailed()
        {
            // When the data SIM runs in LTE mode, cellular settings are available and VoLTE is
            // off, the 4G change dialog is shown. Otherwise the generic preparation error is
            // shown.
            if (App.gViewModel.CallSettingsPageData.DataSIMMode == NetworkPlusCellularPRT.NetMode.RIL_NM_E_MODE_NETWORK_LTE
                && App.gViewModel.CallSettingsPageData.CellularSettingsAvailable
                && !App.gViewModel.CallSettingsPageData.IsVolteEnabled)
            {
                String title = AppResources.NwwpNetworkUseOnly3GDialogChangeTitleText;
                String ok = AppResources.NwwpNetworkDialogCloseButtonText;
                NetworkErrorin4G.Show(this, title, ok);
            }
            else
            {

            String title = AppResources.NwwpNetworkDualSIMDialogErrorTitleText;
            String message = AppResources.NwwpNetworkDualSIMDialogErrorPreparationText;
            String ok = AppResources.NwwpNetworkDialogOkButtonText;
            SmartDualMessageBoxPrepFailed.Show(this, title, message, ok);
            }
        }

        void ListPicker_EnsureVisible(object sender, EventArgs e)
        {            
            // The layout is updated first so the extent and the sender's position include a list
            // picker that has just expanded.
            this.ContentPanel.UpdateLayout();
            // How far the scroll viewer can move: for example, an extent of 1000 and a viewport of
            // 700 give 300.
            double ScrollableHeight = SV.ExtentHeight - SV.ViewportHeight;

            // The Y value is SV's origin in the sender's coordinates, which is the negative of the
            // sender's distance below the top of the viewport. Example: a vertical offset of 200
            // with the sender 150 below the top gives 200 + 150 = 350, which puts the sender at
            // the top.
            double currentListPickerOffset = this.SV.VerticalOffset - this.SV.TransformToVisual(sender as UIElement).Transform(new Point()).Y;// Get the current vertical offset

            // The target is clamped to 0 through ScrollableHeight. In the example above, 350
            // becomes 300.
            if (currentListPickerOffset > ScrollableHeight) //If the current Vertical offset is greater than the total scrolllable height
                currentListPickerOffset = ScrollableHeight;
            else if (currentListPickerOffset < 0)
                currentListPickerOffset = 0;

            this.SV.ScrollToVerticalOffset(currentListPickerOffset);            
        }

        private void LearnMoreLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the fixed terms page in the browser.
            Microsoft.Phone.Tasks.WebBrowserTask queryBrowser = new Microsoft.Phone.Tasks.WebBrowserTask();
            queryBrowser.Uri = new Uri("http://terms.example/privacy/services/terms/service", UriKind.Absolute);
            queryBrowser.Show();
        }

        private void SmartDualStateCheck()
        {
            // With the forwarding panel hidden, every lock and failure mark is cleared and nothing
            // is locked.
            if (App.gViewModel.CallSettingsPageData.CallForwardingPanel == System.Windows.Visibility.Collapsed)
            {
                ResetSmartDualLock();
                return;
            }

            // The states are loaded from isolated storage first, because LockSettings reads the
            // per-setting Smart Dual status from the view model.
            App.gViewModel.UpdateSmartDualStatesFromIS();
            var currentChoice = (SmartDualSettingChoice)App.uiccInfoPrt.ReadSmartDualFromRegistry();

            if (currentChoice >= 0 || (int)currentChoice <= 3)
            {
                // Each case first clears every lock and failure mark, then applies its own. A
                // value that matches none of the four choices changes nothing.
                switch (currentChoice)
                {
                    // With Smart Dual off, LockSettings only marks the call waiting and
                    // Unreachable controls that failed; IsSetOff true keeps them editable.
                    case SmartDualSettingChoice.SmartDualOff:
                        ResetSmartDualLock();
                        var settings = new List<DualSettingKind>();
                        settings.Add(DualSettingKind.CallWaitingSIM1);
                        settings.Add(DualSettingKind.ForwardWhenUnreachableSIM1);
                        settings.Add(DualSettingKind.CallWaitingSIM2);
                        settings.Add(DualSettingKind.ForwardWhenUnreachableSIM2);
                        LockSettings(settings, true);
                        return;

                    case SmartDualSettingChoice.SmartDualBetweenSIMS:

                        ResetSmartDualLock();

                        // If a SIM used in Smart Dual was removed, the controls stay unlocked
                        // after the reset.
                        if (App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM1InSDIsRemoved || App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM2InSDIsRemoved)
                            return;

                        // Between SIMs uses call waiting, forward-all and Unreachable on both
                        // SIMs, so all six are locked.
                        var lockSettingsBetween = new List<DualSettingKind>();
                        lockSettingsBetween.Add(DualSettingKind.CallWaitingSIM1);
                        lockSettingsBetween.Add(DualSettingKind.ForwardAllCallsSIM1);
                        lockSettingsBetween.Add(DualSettingKind.ForwardWhenUnreachableSIM1);

                        lockSettingsBetween.Add(DualSettingKind.CallWaitingSIM2);
                        lockSettingsBetween.Add(DualSettingKind.ForwardAllCallsSIM2);
                        lockSettingsBetween.Add(DualSettingKind.ForwardWhenUnreachableSIM2);
                        LockSettings(lockSettingsBetween, false);
                        return;

                    case SmartDualSettingChoice.SmartDualSIM1ToSIM2:
                        ResetSmartDualLock();

                        if (App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM1InSDIsRemoved || App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM2InSDIsRemoved)
                            return;

                        // SIM1 to SIM2 locks forward-all and Unreachable on SIM1 and call waiting
                        // on SIM2.
                        var lockS1S2 = new List<DualSettingKind>();
                        lockS1S2.Add(DualSettingKind.ForwardAllCallsSIM1);
                        lockS1S2.Add(DualSettingKind.ForwardWhenUnreachableSIM1);
                        lockS1S2.Add(DualSettingKind.CallWaitingSIM2);
                        LockSettings(lockS1S2, false);
                        return;

                    case SmartDualSettingChoice.SmartDualSIM2ToSIM1:
                        ResetSmartDualLock();

                        if (App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM1InSDIsRemoved || App.gViewModel.CallSettingsPageData.PreviouslyUsedSIM2InSDIsRemoved)
                            return;

                        // SIM2 to SIM1 locks call waiting on SIM1 and forward-all and Unreachable
                        // on SIM2.
                        var lockS2S1 = new List<DualSettingKind>();
                        lockS2S1.Add(DualSettingKind.CallWaitingSIM1);
                        lockS2S1.Add(DualSettingKind.ForwardAllCallsSIM2);
                        lockS2S1.Add(DualSettingKind.ForwardWhenUnreachableSIM2);
                        LockSettings(lockS2S1, false);
                        return;
                }
                
            }
        }

        private void LockSettings(List<DualSettingKind> settings, bool IsSetOff)
        {
            // With IsSetOff false, a call waiting or Unreachable control is disabled and marked if
            // its stored Smart Dual status is SettingFailed. With IsSetOff true, it is only
            // marked. Forward-all controls are disabled in both cases and have no failure mark.
            foreach (DualSettingKind setting in settings)
            {
                switch (setting)
                {
                    case DualSettingKind.CallWaitingSIM1:
                        if (!IsSetOff)
                        {
                            CallWaitingCtrlSIM1.SmartDualDisable(true);
                        }

                        if (App.gViewModel.CallSettingsPageData.CWSIM1SDStatus == SmartDualCallSettingState.SettingFailed)
                        {
                            CallWaitingCtrlSIM1.SmartDualFailed(true);
                        }
                        break;
                    case DualSettingKind.ForwardAllCallsSIM1:
                        ForwardAllCallsCtrlSIM1.SmartDualDisable(true);
                        break;
                    case DualSettingKind.ForwardWhenUnreachableSIM1:
                        if (!IsSetOff)
                        {
                            ForwardWhenUnreachableCtrlSIM1.SmartDualDisable(true);
                        }
                        if (App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus == SmartDualCallSettingState.SettingFailed)
                        {
                            ForwardWhenUnreachableCtrlSIM1.SmartDualFailed(true);
                            if (!IsSetOff)
                            {
                                // A failed SIM1 Unreachable control is shown SIM2's number, and a
                                // failed SIM2 Unreachable control is shown SIM1's number; only the
                                // locking path, with IsSetOff false, sets it.
                                ForwardWhenUnreachableCtrlSIM1.SmartDualFailedNumber = App.gViewModel.CallSettingsPageData.Uicc2Number;
                            }
                        }
                        break;

                    case DualSettingKind.CallWaitingSIM2:
                        if (!IsSetOff)
                        {
                            CallWaitingCtrlSIM2.SmartDualDisable(true);
                        }

                        if (App.gViewModel.CallSettingsPageData.CWSIM2SDStatus == SmartDualCallSettingState.SettingFailed)
                        {
                            CallWaitingCtrlSIM2.SmartDualFailed(true);
                        }
                        break;
                    case DualSettingKind.ForwardAllCallsSIM2:
                        ForwardAllCallsCtrlSIM2.SmartDualDisable(true);
                        break;
                    case DualSettingKind.ForwardWhenUnreachableSIM2:
                        if (!IsSetOff)
                        {
                            ForwardWhenUnreachableCtrlSIM2.SmartDualDisable(true);
                        }
                        if (App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus == SmartDualCallSettingState.SettingFailed)
                        {
                            ForwardWhenUnreachableCtrlSIM2.SmartDualFailed(true);
                            if (!IsSetOff)
                            {
                                ForwardWhenUnreachableCtrlSIM2.SmartDualFailedNumber = App.gViewModel.CallSettingsPageData.Uicc1Number;
                            }
                        }
                        break;
                }
            }
        }

        private void ResetSmartDualLock()
        {
            // Clears the disable and failure marks on the six controls that Smart Dual can lock.
            // The No Answer and Busy controls are not touched.
            CallWaitingCtrlSIM1.SmartDualDisable(false);
            ForwardAllCallsCtrlSIM1.SmartDualDisable(false);
            ForwardWhenUnreachableCtrlSIM1.SmartDualDisable(false);

            CallWaitingCtrlSIM2.SmartDualDisable(false);
            ForwardAllCallsCtrlSIM2.SmartDualDisable(false);
            ForwardWhenUnreachableCtrlSIM2.SmartDualDisable(false);

            CallWaitingCtrlSIM1.SmartDualFailed(false);
            ForwardAllCallsCtrlSIM1.SmartDualFailed(false);
            ForwardWhenUnreachableCtrlSIM1.SmartDualFailed(false);

            CallWaitingCtrlSIM2.SmartDualFailed(false);
            ForwardAllCallsCtrlSIM2.SmartDualFailed(false);
            ForwardWhenUnreachableCtrlSIM2.SmartDualFailed(false);

            // ResetSmartDualLock is the only place in this class that clears the failed numbers,
            // so each SmartDualStateCheck case relies on it before locking.
            ForwardWhenUnreachableCtrlSIM1.SmartDualFailedNumber = string.Empty;
            ForwardWhenUnreachableCtrlSIM2.SmartDualFailedNumber = string.Empty;
        }

        private void SIM1_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // A tap expands a collapsed panel only while the SIM1 link is enabled. Any other tap
            // collapses it, so tapping a collapsed panel with the link disabled leaves it
            // collapsed.
            if (SIM1Items.Visibility == Visibility.Collapsed && App.gViewModel.CallSettingsPageData.SIM1LinkEnabled)
            {
                // Locks are applied before the panel appears, so the locked controls are never
                // shown as editable.
                SmartDualStateCheck();

                if (App.gViewModel.CallSettingsPageData.DifferentSIM1InUse)
                {
                    // When a different SIM is in use, the forwarding controls' memory is cleared
                    // once, and the DifferentSIM1InUse flag is cleared with it.
                    EraseCallForwardingMemory(1);
                }

                SIM1Items.Visibility = Visibility.Visible;
                Sim1ArrowDown.Visibility = Visibility.Collapsed;
                Sim1ArrowUp.Visibility = Visibility.Visible;

                //sim1InfoInitialized is used because The call to GetSetting is expensive and not required if there is no previous input was given
                //When the value is true means SIM1 setting need to be refreshed using the GetSetting call as we know that some previous intput was given
                if (!sim1InfoInitialized)
                {
                    // Only the first expansion queues a refresh. With the forwarding panel
                    // visible, all five SIM1 settings are read; otherwise only call waiting is
                    // read.
                    if (App.gViewModel.CallSettingsPageData.CallForwardingPanel == System.Windows.Visibility.Visible)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            mgr.Refresh(new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardAllCallsSIM1, DualSettingKind.ForwardWhenNoAnswerSIM1, DualSettingKind.ForwardWhenBusySIM1, DualSettingKind.ForwardWhenUnreachableSIM1 });
                        });
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            mgr.Refresh(new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1 });
                        });
                    }
                    // The flag is set when the refresh is queued, not when it ends, so a quick
                    // collapse and re-expand does not queue a second refresh.
                    sim1InfoInitialized = true;
                    return;
                }
            }
            else
            {
                SIM1Items.Visibility = Visibility.Collapsed;
                Sim1ArrowDown.Visibility = Visibility.Visible;
                Sim1ArrowUp.Visibility = Visibility.Collapsed;
            }
        }

        private void SIM2_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The same flow as SIM1_Tapped, for SIM2's panel, link, memory flag and settings.
            if (SIM2Items.Visibility == Visibility.Collapsed && App.gViewModel.CallSettingsPageData.SIM2LinkEnabled)
            {

                SmartDualStateCheck();

                if (App.gViewModel.CallSettingsPageData.DifferentSIM2InUse)
                {
                    EraseCallForwardingMemory(2);
                }

                SIM2Items.Visibility = Visibility.Visible;
                Sim2ArrowDown.Visibility = Visibility.Collapsed;
                Sim2ArrowUp.Visibility = Visibility.Visible;

                //sim2InfoInitialized is used because The call to GetSetting is expensive and not required if there is no previous input was given
                //When the value is true means SIM2 setting need to be refreshed using the GetSetting call as we know that some previous intput was given
                if (!sim2InfoInitialized)
                {
                    // With the forwarding panel hidden, only call waiting for SIM2 is read from
                    // the network.
                    if (App.gViewModel.CallSettingsPageData.CallForwardingPanel == System.Windows.Visibility.Visible)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            mgr.Refresh(new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM2, DualSettingKind.ForwardAllCallsSIM2, DualSettingKind.ForwardWhenNoAnswerSIM2, DualSettingKind.ForwardWhenBusySIM2, DualSettingKind.ForwardWhenUnreachableSIM2 });
                        });
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            mgr.Refresh(new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM2 });
                        });
                    }
                    sim2InfoInitialized = true;
                    return;
                }
            }
            else
            {
                SIM2Items.Visibility = Visibility.Collapsed;
                Sim2ArrowDown.Visibility = Visibility.Visible;
                Sim2ArrowUp.Visibility = Visibility.Collapsed;
            }
        }

        private void EraseCallForwardingMemory(int SIMNo)
        {
            // Clears the stored values in the four forwarding controls of the given SIM, then
            // clears that SIM's Different flag. Any SIM number other than 1 or 2 does nothing.
            if (SIMNo == 1)
            {
                ForwardAllCallsCtrlSIM1.EraseMemory(true);
                ForwardWhenBusyCtrlSIM1.EraseMemory(true);
                ForwardWhenNoAnswerCtrlSIM1.EraseMemory(true);
                ForwardWhenUnreachableCtrlSIM1.EraseMemory(true);
                App.gViewModel.CallSettingsPageData.DifferentSIM1InUse = false;
            }
            else if (SIMNo == 2)
            {
                ForwardAllCallsCtrlSIM2.EraseMemory(true);
                ForwardWhenBusyCtrlSIM2.EraseMemory(true);
                ForwardWhenNoAnswerCtrlSIM2.EraseMemory(true);
                ForwardWhenUnreachableCtrlSIM2.EraseMemory(true);
                App.gViewModel.CallSettingsPageData.DifferentSIM2InUse = false;
            }
        }

        private void AdditionalDualSIMInfo_Click(object sender, RoutedEventArgs e)
        {
            // The returned task is not awaited, so the click handler returns while the launch is
            // still in progress.
            LaunchCellularSettings();
        }

        private async Task LaunchCellularSettings()
        {
            // The ms-settings-cellular: scheme opens the system cellular settings.
            Uri navigationUri = new Uri("ms-settings-cellular:");
            await Windows.System.Launcher.LaunchUriAsync(navigationUri);
        }

        // Build a localized ApplicationBar
        private void BuildLocalizedApplicationBar()
        {
            // Only the text of the pin button defined in XAML is localized here. Its icon and
            // click handler come from the XAML.
            App.Log("CallSettingsPage/BuildLocalizedApplicationBar");

            ApplicationBarIconButton PinToStart = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];

            if (PinToStart != null)
            {
                PinToStart.Text = AppResources.NwwpNetworkPinToStartText;
            }
        }


        private void pinToStart_Click(object sender, EventArgs e)
        {

            // The tile's back shows the current Smart Dual choice, taken from SmartForwardList at
            // SmartForwardListIndex.
            FlipTileData data = new FlipTileData
            {
                Title = AppResources.AppTileSmartDualSIM,
                BackTitle = AppResources.AppTileSmartDualSIM,
                BackContent = App.gViewModel.CallSettingsPageData.SmartForwardList[App.gViewModel.CallSettingsPageData.SmartForwardListIndex],
                BackgroundImage = new Uri("Images/Icons/DualSIM_UI_Medium_336.png", UriKind.RelativeOrAbsolute),
                SmallBackgroundImage = new Uri("Images/Icons/DualSIM_UI_Small_159.png", UriKind.RelativeOrAbsolute)
            };

            // A pinned Smart Dual tile is recognized by the marker in its navigation URI. The
            // app's primary tile is in ActiveTiles too, but it does not contain the marker.
            ShellTile pinnedTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("SmartDualSIMSettings"));


            // An existing tile is deleted and created again, not updated, so its data reflects the
            // current choice. The inner URI check repeats the FirstOrDefault condition.
            if (pinnedTile != null)
            {
                // If the tile has already been pinned, delete and re-create based on the new setting/status

                if (pinnedTile.NavigationUri.ToString().Contains("SmartDualSIMSettings"))
                {
                    pinnedTile.Delete();
                    // The tile opens this page with id=SmartDualSIMSettings; OnNavigatedTo reacts
                    // only to id=SIMChanged.
                    ShellTile.Create(new Uri("/View/DualCallSettingsPage.xaml?id=SmartDualSIMSettings", UriKind.Relative), data, false);
                }
            }
            else
            {
                ShellTile.Create(new Uri("/View/DualCallSettingsPage.xaml?id=SmartDualSIMSettings", UriKind.Relative), data, false);
            }
        }

        private void UpdateTile(string backcontent)
        {
            // Builds the same tile data as pinToStart_Click, but with the back content passed in
            // by the caller.
            FlipTileData data = new FlipTileData
            {
                Title = AppResources.AppTileSmartDualSIM,
                BackTitle = AppResources.AppTileSmartDualSIM,
                BackContent = backcontent,
                BackgroundImage = new Uri("Images/Icons/DualSIM_UI_Medium_336.png", UriKind.RelativeOrAbsolute),
                SmallBackgroundImage = new Uri("Images/Icons/DualSIM_UI_Small_159.png", UriKind.RelativeOrAbsolute)
            };
       

            var tiles = ShellTile.ActiveTiles;

            // Every tile whose URI contains the marker is updated; if there are none, nothing
            // happens.
            foreach (ShellTile shTile in tiles)
            {
                string tileUri = shTile.NavigationUri.ToString();

                if (tileUri.Contains("SmartDualSIMSettings"))
                {
                    shTile.Update(data);
                }
            }
        }
        public static bool IsTileCreated()
        {
            // Static, because it reads only ShellTile.ActiveTiles and no page state. It returns
            // true as soon as one tile's URI contains the marker.
            bool created = false;

            var tiles = ShellTile.ActiveTiles;

            foreach (ShellTile shTile in tiles)
            {
                string tileUri = shTile.NavigationUri.ToString();

                if (tileUri.Contains("SmartDualSIMSettings"))
                {
                    created = true;
                    break;
                }
            }

            return created;
        }

        
        // Executes when the user navigates to this page.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Sets OemCanNeedsReinitialization on every arrival, then refreshes names on Back
            // navigation and handles the query string. After that it sets the pin button and
            // reloads settings, resumes a Smart Dual change that was waiting for a phone number,
            // and re-enables the links and picker.
            App.Log("CallSettingsPage/OnNavigatedTo: base.OnNavigatedTo");
            base.OnNavigatedTo(e);

            App.gViewModel.CallSettingsPageData.OemCanNeedsReinitialization = true;

            // Returning by Back re-reads each inserted SIM's friendly name. When the name is empty
            // and an SPN exists, the SPN is shown instead.
            if (e.NavigationMode == NavigationMode.Back)
            {
                if (App.gViewModel.CallSettingsPageData.Uicc1Inserted)
                {
                    // Reading SIM1 Name
                    App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID1, 1);

                    if (string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1FriendlyName)
                        && !string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN1))
                    {
                        App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.gViewModel.CallSettingsPageData.SPN1;
                    }
                    // The sub string shown for SIM1 follows the name chosen above, SPN fallback
                    // included.
                    App.gViewModel.CallSettingsPageData.Uicc1SubString = App.gViewModel.CallSettingsPageData.Uicc1FriendlyName;                    
                }

                if (App.gViewModel.CallSettingsPageData.Uicc2Inserted)
                {
                    // Reading SIM2 Name
                    App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID2, 2);

                    if (string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2FriendlyName)
                        && !string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN2))
                    {
                        App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.gViewModel.CallSettingsPageData.SPN2;
                    }
                    App.gViewModel.CallSettingsPageData.Uicc2SubString = App.gViewModel.CallSettingsPageData.Uicc2FriendlyName;                   
                }
            }

            App.CurrentScreen = "DualCallSettingPage";

            if (NavigationContext.QueryString.ContainsKey("id"))
            {
                // A SIMChanged launch is handled on forward navigation only, so coming back to the
                // page does not repeat the removal.
                if (NavigationContext.QueryString["id"] == "SIMChanged" && e.NavigationMode != NavigationMode.Back)
                {
                    SIMChanged();
                }
            }

            if (NavigationContext.QueryString.ContainsKey("purgeBackStack"))
            {
                if (NavigationContext.QueryString["purgeBackStack"] == "true")
                {
                    App.Log("CallSettingsPage/OnNavigatedTo: PurgeBackStack");
                    // The count is taken first, because each RemoveBackEntry shrinks the back
                    // stack. Example: with 3 entries, the loop removes 3 times and leaves the
                    // stack empty.
                    int backStackCount = NavigationService.BackStack.Count();
                    for (int i = 0; i < backStackCount; i++)
                    {
                        NavigationService.RemoveBackEntry();
                    }
                }
            }

            ApplicationBarIconButton PinToStart = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];

            if (PinToStart != null)
            {
                if (!isKeyPadOpen)
                {
                    PinToStart.IsEnabled = !IsTileCreated();
                }
            }

            this.InitializeSetting();

            // Set by SaveStateAndNavigateToPhoneNumSelectionPage before going to the number page.
            // It is cleared here before the choice is reapplied, so
            // HandleSmartDualSimSettingChange sees no pending wait.
            if (App.gViewModel.CallSettingsPageData.SmartDualWaitingForNumber)
            {
                App.Log("SmartDualWaitingForNumber");
                App.gViewModel.CallSettingsPageData.SmartDualWaitingForNumber = false;
                if (IsSIMPhoneNumberFetched())
                {
                    // allowNavigation is false, so a number still missing at this point does not
                    // open the number page again.
                    HandleSmartDualSimSettingChange(App.gViewModel.CallSettingsPageData.SelectedSDIndexBeforeWaiting, false);
                }
                else
                {
                    // Without the number, the picker goes back to the previous choice and both SIM
                    // panels are collapsed.
                    App.gViewModel.CallSettingsPageData.SmartForwardListIndex = App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex;

                    SIM1Items.Visibility = Visibility.Collapsed;
                    Sim1ArrowDown.Visibility = Visibility.Visible;
                    Sim1ArrowUp.Visibility = Visibility.Collapsed;

                    SIM2Items.Visibility = Visibility.Collapsed;
                    Sim2ArrowDown.Visibility = Visibility.Visible;
                    Sim2ArrowUp.Visibility = Visibility.Collapsed;
                }
            }

            // When DCSEnablerFromTile is false the progress bar stays up until StopProgressBar or
            // a manager event hides it.
            if (!App.gViewModel.CallSettingsPageData.DCSEnablerFromTile)
            {
                ProgressBarManager.SetProgressBarVisibility(true);
            }
            
            App.gViewModel.CallSettingsPageData.DCSListPickerEnable = true;
            App.gViewModel.CallSettingsPageData.SIM1LinkEnabled = true;
            App.gViewModel.CallSettingsPageData.SIM2LinkEnabled = true;

            App.gViewModel.CallSettingsPageData.IsAdditionalDualSettingEnable = true;
        }


        private void StopProgressBar(object sender, EventArgs e)
        {
            // Raised through the view model's StopProgressBarFromTile event. If UICC data failed
            // to initialize, the links and picker are disabled and the failure popup is shown.
            ProgressBarManager.SetProgressBarVisibility(false);
            if (!App.gViewModel.MainPageData.UiccDataInitializationSucceeded)
            {
                App.gViewModel.CallSettingsPageData.SIM1LinkEnabled = false;
                App.gViewModel.CallSettingsPageData.SIM2LinkEnabled = false;
                App.gViewModel.CallSettingsPageData.DCSListPickerEnable = false;
                ShowInitializationFailedPopUp(); 
            }
        }

        private void StopEventListening()
        {            
            // Removes the three view model subscriptions made in the constructor. OnNavigatedFrom
            // calls it only when the page is left by Back.
            App.Log("CallSettingsPage/StopEventListening");
            App.gViewModel.PromptUserForSIMChanges -= new EventHandler(PromptUserForSIMChangesHandler);
            App.gViewModel.PromptUserForSIMRemoval -= new EventHandler(PromptUserForSIMRemovalHandler);
            App.gViewModel.CallSettingsPageData.StopProgressBarFromTile -= new EventHandler(this.StopProgressBar);
        }

        // Executes when the user navigates from this page.
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Only logs before the base call; no state changes on this page.
            App.Log("CallSettingsPage/OnNavigatingFrom");           
            base.OnNavigatingFrom(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            App.Log("CallSettingsPage/OnNavigatedFrom");
            // Leaving forward, for example to the phone number page, keeps the view model
            // subscriptions so this instance still gets SIM prompts and the progress bar stop when
            // it comes back.
            if (e.NavigationMode == NavigationMode.Back)
            {
                StopEventListening();
            }

            base.OnNavigatedFrom(e);
        }

        private bool IsSIMPhoneNumberFetched()
        {
            bool result = false;
            // Checks that the numbers the waiting choice needs are present: both for
            // INDEX_SIM1_SIM2, and one for INDEX_SIM2 or INDEX_SIM1. Any other index returns
            // false.
            switch (App.gViewModel.CallSettingsPageData.SelectedSDIndexBeforeWaiting)
            {
                case NetworkSettingConstants.INDEX_SIM1_SIM2:
                    result = !string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1Number) && !string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2Number) ;                    
                    break;

                case NetworkSettingConstants.INDEX_SIM2:
                    result = !string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2Number);
                    break;

                case NetworkSettingConstants.INDEX_SIM1:
                    result = !string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1Number); 
                    break;
            }
            return result;
        }

        private void SmartDualSIMSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListPicker smartDualSettingsPicker = sender as ListPicker;

            // A null sender or a cleared selection (index -1) is ignored.
            if (smartDualSettingsPicker == null || smartDualSettingsPicker.SelectedIndex == -1)
                return;

            int currentChoice = smartDualSettingsPicker.SelectedIndex;

            // A new choice resets the retry count and is applied with navigation allowed, so
            // missing numbers open the number page. Picking the current choice again, or any
            // change while a number is awaited, starts nothing.
            if (currentChoice != App.gViewModel.CallSettingsPageData.LatestSmartDual && !App.gViewModel.CallSettingsPageData.SmartDualWaitingForNumber)
            {
                SDDialogRetryCounter = 0;
                HandleSmartDualSimSettingChange(currentChoice, true);
            }

            // A pinned tile takes the text of the newly selected item, whether or not a change was
            // started above.
            if (e.AddedItems.Count > 0)
            {
                if (IsTileCreated())
                {
                    UpdateTile((string)e.AddedItems[0]);
                }
            }
        }

        void HandleSmartDualSimSettingChange(int currentChoice, bool allowNavigation)
        {
            App.Log(String.Format("HandleSmartDualSimSettingChange currentChoise:[{0}]", currentChoice));

            // Each branch fills three lists from PreviousSmartForwardListIndex to the new choice:
            // preparation, settings to remove and settings to add. It then sets the new state and
            // queues them to the manager.
            List<DualSettingKind> RemovableSettingList = new List<DualSettingKind>();

            List<DualSettingKind> AddedSettingList = new List<DualSettingKind>();
            List<DualSettingKind> PrepSettingList = new List<DualSettingKind>();

            switch (currentChoice)
            {
                // Off needs no phone numbers, so the change is always sent.
                case NetworkSettingConstants.INDEX_SD_OFF:
                    RemovableSettingList = GetRemovableSettingList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);

                    AddedSettingList = GetAddedSettingList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);
                    PrepSettingList = GetPrepList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);

                    App.gViewModel.SetSmartDualState(SmartDualSettingChoice.SmartDualOff);

                    // The lists are captured by the lambda, and BeginInvoke starts
                    // SmartDualHandler after this handler returns.
                    Dispatcher.BeginInvoke(() =>
                    {
                        mgr.SmartDualHandler(PrepSettingList, RemovableSettingList, AddedSettingList); 
                    });


                    break;

                case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                    App.AnalyticsUserLog("Smart Dual SIM is turned on");

                    // Between SIMs needs both SIM numbers. If one is missing, nothing is sent and
                    // the state is not changed; with navigation allowed, the number page opens.
                    if (!string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1Number) && !string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2Number))
                    {
                        RemovableSettingList = GetRemovableSettingList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);

                        AddedSettingList = GetAddedSettingList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);
                        PrepSettingList = GetPrepList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);

                        App.gViewModel.SetSmartDualState(SmartDualSettingChoice.SmartDualBetweenSIMS);

                        Dispatcher.BeginInvoke(() =>
                        {
                            mgr.SmartDualHandler(PrepSettingList, RemovableSettingList, AddedSettingList); 
                        });
                    }
                    else
                    {
                        // We won't set SD setting in FW until numbers ready
                        if (allowNavigation)
                        {
                            SaveStateAndNavigateToPhoneNumSelectionPage(currentChoice);
                        }
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                    App.AnalyticsUserLog("Smart Dual SIM is turned on");

                    // SIM1 to SIM2 needs only SIM2's number. Example: from off, this sends prep
                    // [ForwardAllCallsSIM1], remove [] and add [ForwardWhenUnreachableSIM1,
                    // CallWaitingSIM2].
                    if (!string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2Number))
                    {
                        //The removableSettings should happened if there was a previous setting with SD On
                        RemovableSettingList = GetRemovableSettingList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);

                        AddedSettingList = GetAddedSettingList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);
                        PrepSettingList = GetPrepList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);

                        App.gViewModel.SetSmartDualState(SmartDualSettingChoice.SmartDualSIM1ToSIM2);

                        Dispatcher.BeginInvoke(() =>
                        {
                            mgr.SmartDualHandler(PrepSettingList, RemovableSettingList, AddedSettingList); 
                        });
                    }
                    else
                    {
                        // We won't set SD setting in FW until numbers ready
                        if (allowNavigation)
                        {
                            SaveStateAndNavigateToPhoneNumSelectionPage(currentChoice);
                        }
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                    App.AnalyticsUserLog("Smart Dual SIM is turned on");

                    // SIM2 to SIM1 needs only SIM1's number.
                    if (!string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1Number))
                    {
                        RemovableSettingList = GetRemovableSettingList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);

                        AddedSettingList = GetAddedSettingList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);
                        PrepSettingList = GetPrepList(App.gViewModel.CallSettingsPageData.PreviousSmartForwardListIndex, currentChoice);

                        App.gViewModel.SetSmartDualState(SmartDualSettingChoice.SmartDualSIM2ToSIM1);

                        Dispatcher.BeginInvoke(() =>
                        {
                            mgr.SmartDualHandler(PrepSettingList, RemovableSettingList, AddedSettingList); 
                        });
                    }
                    else
                    {
                        // We won't set SD setting in FW until numbers ready
                        if (allowNavigation)
                        {
                            SaveStateAndNavigateToPhoneNumSelectionPage(currentChoice);
                        }
                    }
                    break;

                default:
                    // Any index outside the four Smart Dual choices throws; callers pass picker
                    // indexes, LatestSmartDual or the stored waiting choice.
                    throw new System.ArgumentException("Unknown setting");
            }
        }

        

        List<DualSettingKind> GetRemovableSettingListSIMChanged(int fromMode, int simNo)
        {
            // Lists the settings to remove when one SIM has changed, for the given SIM number and
            // the mode in force. A mode of off, or a SIM number other than SIM1 or SIM2, gives an
            // empty list.
            List<DualSettingKind> settingList = new List<DualSettingKind>();
            switch (fromMode)
            {
                case NetworkSettingConstants.INDEX_SD_OFF:
                    settingList = new List<DualSettingKind>() { };
                    break;

                case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                    if (simNo == DualSettingConstants.SIM1)
                    {
                        // Between SIMs uses call waiting and Unreachable on both SIMs, so both are
                        // removed for the given SIM.
                        settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM1 };
                    }
                    else if (simNo == DualSettingConstants.SIM2)
                    {
                        settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM2, DualSettingKind.ForwardWhenUnreachableSIM2 };
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                    if (simNo == DualSettingConstants.SIM1)
                    {
                        // In SIM1 to SIM2, SIM1 holds Unreachable and SIM2 holds call waiting;
                        // SIM2 to SIM1 is the reverse.
                        settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM1 };
                    }
                    else if (simNo == DualSettingConstants.SIM2)
                    {
                        settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM2 };
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                    if (simNo == DualSettingConstants.SIM1)
                    {
                        settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1 };
                    }
                    else if (simNo == DualSettingConstants.SIM2)
                    {
                        settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM2 };
                    }
                    break;
            }
            return settingList;
        }

        List<DualSettingKind> GetRemovableSettingList(int fromMode, int toMode)
        {
            // From off there is nothing to remove. Pairs that are not listed, including a mode to
            // itself, also give an empty list.
            List<DualSettingKind> settingList = new List<DualSettingKind>();

            // The stored SmartDualSettingSucceeded flag chooses between lists; a missing key
            // counts as failure.
            var ApplicationSettings = IsolatedStorageSettings.ApplicationSettings;

            switch (fromMode)
            {
                case NetworkSettingConstants.INDEX_SD_OFF:
                    settingList = new List<DualSettingKind>() { };
                    break;

                case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2, DualSettingKind.ForwardWhenUnreachableSIM2 };
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                            // From Between SIMs to SIM1 to SIM2: after a success, only the parts
                            // SIM1 to SIM2 does not use are removed, call waiting on SIM1 and
                            // Unreachable on SIM2. After a failure, all four are removed.
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2, DualSettingKind.ForwardWhenUnreachableSIM2 };
                            }
                            else
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM2 };
                            }
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2, DualSettingKind.ForwardWhenUnreachableSIM2 };
                            }
                            else
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2 };
                            }

                            break;
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2 };
                            break;

                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            // From SIM1 to SIM2 to Between SIMs: after a success nothing is
                            // removed, because Between SIMs keeps both settings. After a failure,
                            // the two are removed so they can be set again.
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2 };
                            }
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                            // Switching directly between the two one-way modes always removes the
                            // current mode's two settings.
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2 };
                            break;
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM2, DualSettingKind.CallWaitingSIM1 };
                            break;
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM2, DualSettingKind.CallWaitingSIM1 };
                            break;
                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM2, DualSettingKind.CallWaitingSIM1 };
                            }
                            break;
                    }
                    break;
            }
            return settingList;
        }

        List<DualSettingKind> GetAddedSettingList(int fromMode, int toMode)
        {
            // Mirrors GetRemovableSettingList: it lists what the new mode needs that the old mode
            // did not leave in place. Off as a target, and unlisted pairs, give an empty list.
            List<DualSettingKind> settingList = new List<DualSettingKind>();
            var ApplicationSettings = IsolatedStorageSettings.ApplicationSettings;

            switch (fromMode)
            {
                case NetworkSettingConstants.INDEX_SD_OFF:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            break;

                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            // Turning on from off adds every setting the new mode uses, four for
                            // Between SIMs and two for each one-way mode.
                            settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2, DualSettingKind.ForwardWhenUnreachableSIM2 };
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2 };
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                            settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM2 };
                            break;
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            break;

                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                            // From Between SIMs to a one-way mode: after a success nothing is
                            // added, because those settings are already in place. After a failure,
                            // the one-way mode's two settings are added.
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2 };
                            }
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM2 };
                            }
                            break;
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            break;

                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            // From SIM1 to SIM2 to Between SIMs: after a success only the reverse
                            // direction is added, Unreachable on SIM2 and call waiting on SIM1.
                            // After a failure all four are added.
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2, DualSettingKind.ForwardWhenUnreachableSIM2 };
                            }
                            else
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM2, DualSettingKind.CallWaitingSIM1 };
                            }
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM2, DualSettingKind.CallWaitingSIM1 };
                            break;
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            break;

                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.CallWaitingSIM1, DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2, DualSettingKind.ForwardWhenUnreachableSIM2 };
                            }
                            else
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2 };
                            }
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardWhenUnreachableSIM1, DualSettingKind.CallWaitingSIM2 };
                            break;
                    }
                    break;
            }
            return settingList;
        }

        List<DualSettingKind> GetPrepList(int fromMode, int toMode)
        {
            // Lists the forward-all settings handed to the manager as the preparation step of the
            // new mode. Targets of off, and unlisted pairs, give an empty list.
            List<DualSettingKind> settingList = new List<DualSettingKind>();
            var ApplicationSettings = IsolatedStorageSettings.ApplicationSettings;
            switch (fromMode)
            {
                case NetworkSettingConstants.INDEX_SD_OFF:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            break;

                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            // From off, each SIM that the new mode forwards from gets its
                            // forward-all setting prepared: both for Between SIMs, one for each
                            // one-way mode.
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM1, DualSettingKind.ForwardAllCallsSIM2 };
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM1 };
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM2 };
                            break;
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            break;

                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                            // From Between SIMs to a one-way mode, preparation is needed only
                            // after a failed setting.
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM1 };
                            }
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM2 };
                            }
                            break;
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            break;

                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            // From SIM1 to SIM2 to Between SIMs: after a success only SIM2's
                            // forward-all is prepared, because SIM1's was prepared earlier. After
                            // a failure both are prepared.
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM1, DualSettingKind.ForwardAllCallsSIM2 };
                            }
                            else
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM2 };
                            }
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM2 };
                            break;
                    }
                    break;

                case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                    switch (toMode)
                    {
                        case NetworkSettingConstants.INDEX_SD_OFF:
                            break;

                        case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                            if (!ApplicationSettings.Contains("SmartDualSettingSucceeded") || !(bool)ApplicationSettings["SmartDualSettingSucceeded"])
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM1, DualSettingKind.ForwardAllCallsSIM2 };
                            }
                            else
                            {
                                settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM1 };
                            }
                            break;

                        case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                            settingList = new List<DualSettingKind>() { DualSettingKind.ForwardAllCallsSIM1 };
                            break;
                    }
                    break;
            }
            return settingList;
        }

        private void SaveStateAndNavigateToPhoneNumSelectionPage(int curretSmartDualSettingChoise)
        {
            // The choice and the waiting flag are stored in the shared view model; OnNavigatedTo
            // reads them when the user comes back.
            App.gViewModel.CallSettingsPageData.SelectedSDIndexBeforeWaiting = curretSmartDualSettingChoise;

            App.gViewModel.CallSettingsPageData.SmartDualWaitingForNumber = true;

            NavigationService.Navigate(new Uri("/View/PhoneNumberPage.xaml", UriKind.Relative));
        }

        private async void PhoneNbrSelection1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If selection changed and added items is more than 0 then user has selected a new item from list then save that item
            if (e.AddedItems.Count > 0)
            {
                ListPicker phoneNbrSelection1 = sender as ListPicker;

                // Contacts: the chosen contact's number is cleaned up and resolved to a name and
                // number, then saved against SIM1's ICCID. If saving fails, the selection is reset
                // and nothing else changes.
                if (phoneNbrSelection1.SelectedIndex == NetworkSettingConstants.INDEX_CONTACTS)    // 'Contacts'
                {
                    string enteredNumber = await App.gViewModel.SelectContact();

                    enteredNumber = App.gViewModel.CleanupNumber(ref enteredNumber);

                    if (!string.IsNullOrWhiteSpace(enteredNumber))
                    {
                        ForwardingOption selected = await App.gViewModel.ResolveNumber(String.Empty, enteredNumber);

                        if (selected.Number.Length > 0)
                        {
                            bool success = App.gViewModel.SaveAddedPhoneNumber(App.gViewModel.CallSettingsPageData.ICCID1, selected.Number);
                            if (!success)
                            {
                                phoneNbrSelection1.SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                                return;
                            }

                            App.gViewModel.CallSettingsPageData.Uicc1Number = selected.Number;

                            App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] = App.gViewModel.CallSettingsPageData.Uicc1Number;
                        }

                        // The list's first entry ends up showing the contact name, and SIM1's
                        // number is set from the resolved option.
                        App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] = selected.Name;
                        App.gViewModel.CallSettingsPageData.Uicc1Number = selected.Number;
                    }

                    // Resetting the selection makes the picker fire again with INDEX_NO_SELECTION,
                    // which matches neither branch. It also lets the user pick the same option
                    // again.
                    phoneNbrSelection1.SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                }
                else if (phoneNbrSelection1.SelectedIndex == NetworkSettingConstants.INDEX_KEYPAD) // 'Keypad'
                {                    
                    // Keypad: the picker is swapped for the text box, and the application bar is
                    // switched to OK and Cancel before waiting for input. GetEnteredNumber1 needs
                    // those buttons at Buttons[0] and Buttons[1].
                    PhoneNumber1Selection.Visibility = System.Windows.Visibility.Collapsed;
                    PhoneNumber1.Visibility = System.Windows.Visibility.Visible;

                    isKeyPadOpen = true;

                    SetAppBarIcons();
                                        
                    string enteredNumber = await GetEnteredNumber1();

                    // The cleaned number is stored and saved before its length is checked; an
                    // empty entry puts the "select" text back in the list.
                    App.gViewModel.CallSettingsPageData.Uicc1Number = App.gViewModel.CleanupNumber(ref enteredNumber);
                    bool success = App.gViewModel.SaveAddedPhoneNumber(App.gViewModel.CallSettingsPageData.ICCID1, App.gViewModel.CallSettingsPageData.Uicc1Number);

                    if (App.gViewModel.CallSettingsPageData.Uicc1Number.Length > 0)
                    {
                        if (!success)
                        {
                            phoneNbrSelection1.SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                        }
                        else
                        {
                            ForwardingOption selected = await App.gViewModel.ResolveNumber(String.Empty, App.gViewModel.CallSettingsPageData.Uicc1Number);

                            // The list shows the resolved contact name when there is one,
                            // otherwise the number itself.
                            if (selected.Name.Length > 0)
                            {
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] = selected.Name;
                            }
                            else
                            {
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] = App.gViewModel.CallSettingsPageData.Uicc1Number;
                            }
                        }
                    }
                    else
                    {
                        App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] = AppResources.NwwpNetworkSelectText;
                    }

                    // The keypad flag is cleared before SetAppBarIcons, so it removes OK and
                    // Cancel and adds a new pin button.
                    isKeyPadOpen = false;
                    SetAppBarIcons();

                    PhoneNumber1.Visibility = System.Windows.Visibility.Collapsed;
                    PhoneNumber1Selection.Visibility = System.Windows.Visibility.Visible;

                    phoneNbrSelection1.SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION; 
                }
            }
        }

        private Task<string> GetEnteredNumber1() // For possible async usages
        {
            // The task finishes with the first of three events: OK returns the typed text, while
            // Cancel and losing focus restore and return the text as it was when editing began.
            var tcs = new TaskCompletionSource<string>();

            string originalNumber = PhoneNumber1.Text;

            // Puts the caret at the end of the existing text before focusing, so typing appends.
            PhoneNumber1.SelectionStart = PhoneNumber1.Text.Length;
            PhoneNumber1.SelectionLength = 0;

            PhoneNumber1.Focus();

            EventHandler accept = (o, e) =>
            {
                // The IsCompleted check lets only the first event finish the task; a later event,
                // for example LostFocus after OK, does nothing.
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(PhoneNumber1.Text);
                }
            };

            EventHandler reject = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    PhoneNumber1.Text = originalNumber;
                    tcs.SetResult(originalNumber);
                }
            };

            RoutedEventHandler cancel = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    PhoneNumber1.Text = originalNumber;
                    tcs.SetResult(originalNumber);
                }
            };
            
            // The three handlers are attached after the caller has replaced the bar buttons, so
            // index 0 is OK and index 1 is Cancel.
            PhoneNumber1.LostFocus += cancel;

            ((ApplicationBarIconButton)base.ApplicationBar.Buttons[0]).Click += accept;
            ((ApplicationBarIconButton)base.ApplicationBar.Buttons[1]).Click += reject;

            // The continuation may run off the UI thread, so the handlers are detached through the
            // Dispatcher.
            tcs.Task.ContinueWith(t =>
            {
                Dispatcher.BeginInvoke(() => // Needed because we're touching the UI after await
                {
                    PhoneNumber1.LostFocus -= cancel;

                    // Detaching runs only while at least two buttons exist; with fewer buttons,
                    // the handlers stay attached.
                    if (base.ApplicationBar != null && base.ApplicationBar.Buttons.Count > 1)
                    {
                        ((ApplicationBarIconButton)base.ApplicationBar.Buttons[0]).Click -= accept;
                    }
                    if (base.ApplicationBar != null && base.ApplicationBar.Buttons.Count > 1)
                    {
                        ((ApplicationBarIconButton)base.ApplicationBar.Buttons[1]).Click -= reject;
                    }
                });
            });

            return tcs.Task;
        }

        private async void PhoneNbrSelection2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If selection changed and added items is more than 0 then user has selected a new item from list then save that item
            if (e.AddedItems.Count > 0)
            {
                ListPicker phoneNbrSelection2 = sender as ListPicker;

                // The same flow as PhoneNbrSelection1_SelectionChanged, for SIM2: it saves against
                // ICCID2 and updates Uicc2Number and PhoneNbrSelectList2.
                if (phoneNbrSelection2.SelectedIndex == NetworkSettingConstants.INDEX_CONTACTS)    // 'Contacts'
                {
                    string enteredNumber = await App.gViewModel.SelectContact();

                    enteredNumber = App.gViewModel.CleanupNumber(ref enteredNumber);

                    if (!string.IsNullOrWhiteSpace(enteredNumber))
                    {
                        ForwardingOption selected = await App.gViewModel.ResolveNumber(String.Empty, enteredNumber);

                        if (selected.Number.Length > 0)
                        {
                            bool success = App.gViewModel.SaveAddedPhoneNumber(App.gViewModel.CallSettingsPageData.ICCID2, selected.Number);
                            if (!success)
                            {
                                phoneNbrSelection2.SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                                return;
                            }

                            App.gViewModel.CallSettingsPageData.Uicc2Number = selected.Number;

                            App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] = App.gViewModel.CallSettingsPageData.Uicc2Number;
                        }

                        App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] = selected.Name;
                        App.gViewModel.CallSettingsPageData.Uicc2Number = selected.Number;
                    }

                    phoneNbrSelection2.SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                }
                else if (phoneNbrSelection2.SelectedIndex == NetworkSettingConstants.INDEX_KEYPAD) // 'Keypad'
                {
                   
                    // The keypad path for SIM2, using PhoneNumber2 and GetEnteredNumber2 with the
                    // same button order.
                    PhoneNumber2Selection.Visibility = System.Windows.Visibility.Collapsed;
                    PhoneNumber2.Visibility = System.Windows.Visibility.Visible;

                    isKeyPadOpen = true;

                    SetAppBarIcons();

                    string enteredNumber = await GetEnteredNumber2();

                    App.gViewModel.CallSettingsPageData.Uicc2Number = App.gViewModel.CleanupNumber(ref enteredNumber);
                    bool success = App.gViewModel.SaveAddedPhoneNumber(App.gViewModel.CallSettingsPageData.ICCID2, App.gViewModel.CallSettingsPageData.Uicc2Number);
                    if (App.gViewModel.CallSettingsPageData.Uicc2Number.Length > 0)
                    {
                        if (!success)
                        {
                            phoneNbrSelection2.SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                        }
                        else
                        {
                            ForwardingOption selected = await App.gViewModel.ResolveNumber(String.Empty, App.gViewModel.CallSettingsPageData.Uicc2Number);

                            if (selected.Name.Length > 0)
                            {
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] = selected.Name;
                            }
                            else
                            {
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] = App.gViewModel.CallSettingsPageData.Uicc2Number;
                            }
                        }
                    }
                    else
                    {
                        App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] = AppResources.NwwpNetworkSelectText;
                    }

                    // The flag must be false before SetAppBarIcons so the pin button comes back.
                    isKeyPadOpen = false;
                    SetAppBarIcons();

                    PhoneNumber2.Visibility = System.Windows.Visibility.Collapsed;
                    PhoneNumber2Selection.Visibility = System.Windows.Visibility.Visible;

                    phoneNbrSelection2.SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                }
            }
        }

        private Task<string> GetEnteredNumber2() // For possible async usages
        {
            // Like GetEnteredNumber1, for the PhoneNumber2 text box.
            var tcs = new TaskCompletionSource<string>();

            string originalNumber = PhoneNumber2.Text;

            PhoneNumber2.SelectionStart = PhoneNumber2.Text.Length;
            PhoneNumber2.SelectionLength = 0;

            PhoneNumber2.Focus();

            EventHandler accept = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    // OK returns whatever is in the text box, including an empty string; the
                    // caller cleans it up and checks its length.
                    tcs.SetResult(PhoneNumber2.Text);
                }
            };

            EventHandler reject = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    PhoneNumber2.Text = originalNumber;
                    tcs.SetResult(originalNumber);
                }
            };

            RoutedEventHandler cancel = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    PhoneNumber2.Text = originalNumber;
                    tcs.SetResult(originalNumber);
                }
            };
            
            PhoneNumber2.LostFocus += cancel;

            ((ApplicationBarIconButton)base.ApplicationBar.Buttons[0]).Click += accept;
            ((ApplicationBarIconButton)base.ApplicationBar.Buttons[1]).Click += reject;

            // Detaches the LostFocus handler and the two button handlers on the UI thread once the
            // task has finished.
            tcs.Task.ContinueWith(t =>
            {
                Dispatcher.BeginInvoke(() => // Needed because we're touching the UI after await
                {
                    PhoneNumber2.LostFocus -= cancel;

                    if (base.ApplicationBar != null && base.ApplicationBar.Buttons.Count > 1)
                    {
                        ((ApplicationBarIconButton)base.ApplicationBar.Buttons[0]).Click -= accept;
                    }
                    if (base.ApplicationBar != null && base.ApplicationBar.Buttons.Count > 1)
                    {
                        ((ApplicationBarIconButton)base.ApplicationBar.Buttons[1]).Click -= reject;
                    }
                });
            });

            return tcs.Task;
        }

        void SetAppBarIcons()
        {
            // Opening removes the pin button and appends OK then Cancel, so they become Buttons[0]
            // and Buttons[1] when the pin button was the only one.
            if (isKeyPadOpen)
            {
                ApplicationBarIconButton PinToStart = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];
                this.ApplicationBar.Buttons.Remove(PinToStart);

                ApplicationBarIconButton appbar_Ok = new ApplicationBarIconButton(new Uri("/Images/Icons/appbar.done.png", UriKind.Relative));
                appbar_Ok.Text = AppResources.NwwpNetworkCallsForwardCallsAppBarConfirmIcon;
                this.ApplicationBar.Buttons.Add(appbar_Ok);

                ApplicationBarIconButton appbar_Cancel = new ApplicationBarIconButton(new Uri("/Images/Icons/appbar.cancel.png", UriKind.Relative));
                appbar_Cancel.Text = AppResources.NwwpNetworkCallsForwardCallsAppBarCancelIcon;
                this.ApplicationBar.Buttons.Add(appbar_Cancel);
            }
            else
            {
                // Closing removes the first two buttons and adds a new pin button. It has its own
                // click handler and an enabled state taken from IsTileCreated, so handlers
                // attached to the old buttons go with them.
                ApplicationBarIconButton appbar_Ok = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];
                ApplicationBarIconButton appbar_Cancel = (ApplicationBarIconButton)this.ApplicationBar.Buttons[1];

                this.ApplicationBar.Buttons.Remove(appbar_Ok);
                this.ApplicationBar.Buttons.Remove(appbar_Cancel);

                ApplicationBarIconButton PinToStart = new ApplicationBarIconButton(new Uri("/Images/Icons/appbar.pinto.start.png", UriKind.Relative));
                PinToStart.Click += new EventHandler(pinToStart_Click);
                PinToStart.Text = AppResources.NwwpNetworkPinToStartText;
                PinToStart.IsEnabled = !IsTileCreated();

                this.ApplicationBar.Buttons.Add(PinToStart);
            }
        }

        private void SmartDualFailedRetryTap(object sender, RoutedEventArgs e)
        {
            // Like the dialog retry it reapplies LatestSmartDual, but allowNavigation is true, so
            // a missing number opens the number page.
            if (!App.gViewModel.CallSettingsPageData.SmartDualWaitingForNumber)
            {
                HandleSmartDualSimSettingChange(App.gViewModel.CallSettingsPageData.LatestSmartDual, true);
            }
        }


    }
}
