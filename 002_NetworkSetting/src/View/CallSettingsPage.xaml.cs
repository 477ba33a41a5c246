/*
 * Builds the call settings page, which hosts one call waiting control and four call forwarding
 * controls and connects them to a single NetworkManager. The constructor subscribes every
 * control's handlers to each manager event, so each manager notice reaches all five controls; the
 * call waiting control acts only on notices for its own kind. Each control's SettingChanged goes
 * back to the manager's UpdateSetting. On each navigation to the page, the view model decides
 * which groups are shown, and the manager refreshes their settings unless the page was reached by
 * Back. A success for forward-all-calls also collapses or expands the three conditional forwarding
 * controls.
 */
using NetworkSetting.Resources;
using NetworkSetting.Utils;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Info;
using System.IO.IsolatedStorage;

namespace NetworkSetting
{
    public partial class CallSettingsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Both flags start false and are overwritten by the view model on every navigation to the
        /// page; they decide which setting kinds are refreshed.
        /// </summary>
        private bool ShowCallWaiting = false;
        private bool ShowCallForwarding = false;

        /// <summary>
        /// One dialog instance serves both the reading and the setting failure prompts, which
        /// differ only in title.
        /// </summary>
        private Fail4GDialog NetworkErrorin4G;

        // handling to server
        NetworkManager mgr;
        // view model
        private CCallSettingsViewModel viewModel;

        /// <summary>
        /// The order matters: InitializeComponent creates the named controls that everything below
        /// uses, and the manager must exist before its events and the controls' SettingChanged are
        /// wired to it.
        /// </summary>
        public CallSettingsPage()
        {
            App.Log("CallSettingsPage: InitializeComponent");
            InitializeComponent();

            if ((Application.Current as App).IsResolutionFullHD)
            {
                ResizeFonts();
            }

            LayoutRoot.FlowDirection = App.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            // The view model becomes the binding source for the page, and its RefreshVisibilities
            // later fills the two Show flags.
            viewModel = new CCallSettingsViewModel();
            this.DataContext = viewModel;
            App.Log("CallSettingsPage: Initialize Panels and AppBar");
            BuildLocalizedApplicationBar();

            #region upload setting to server - start
            App.Log("CallSettingsPage: Initialize NetworkManager");
            mgr = new NetworkManager();

            NetworkErrorin4G = new Fail4GDialog();

            // Busy and done events carry no setting filter, so every control is disabled as a
            // whole while the manager works and re-enabled together afterwards, whichever setting
            // is in flight.
            mgr.NetworkBusy += (o, e) => CallWaitingCtrl.IsEnabled = false;
            mgr.NetworkBusy += (o, e) => ForwardAllCallsCtrl.IsEnabled = false;
            mgr.NetworkBusy += (o, e) => ForwardWhenNoAnswerCtrl.IsEnabled = false;
            mgr.NetworkBusy += (o, e) => ForwardWhenBusyCtrl.IsEnabled = false;
            mgr.NetworkBusy += (o, e) => ForwardWhenUnreachableCtrl.IsEnabled = false;

            // Each notice goes to all five handlers; for example, a Checking for CallWaiting also
            // reaches the four forwarding controls, and the call waiting control reacts only
            // because the kind matches.
            mgr.Checking += new SettingEventHandler(this.CallWaitingCtrl.CheckingHandler);
            mgr.Checking += new SettingEventHandler(this.ForwardAllCallsCtrl.CheckingHandler);
            mgr.Checking += new SettingEventHandler(this.ForwardWhenNoAnswerCtrl.CheckingHandler);
            mgr.Checking += new SettingEventHandler(this.ForwardWhenBusyCtrl.CheckingHandler);
            mgr.Checking += new SettingEventHandler(this.ForwardWhenUnreachableCtrl.CheckingHandler);
            mgr.Saving += new SettingEventHandler(this.CallWaitingCtrl.SavingHandler);
            mgr.Saving += new SettingEventHandler(this.ForwardAllCallsCtrl.SavingHandler);
            mgr.Saving += new SettingEventHandler(this.ForwardWhenNoAnswerCtrl.SavingHandler);
            mgr.Saving += new SettingEventHandler(this.ForwardWhenBusyCtrl.SavingHandler);
            mgr.Saving += new SettingEventHandler(this.ForwardWhenUnreachableCtrl.SavingHandler);
            mgr.NetworkError += new SettingEventHandler(this.CallWaitingCtrl.ErrorHandler);
            mgr.NetworkError += new SettingEventHandler(this.ForwardAllCallsCtrl.ErrorHandler);
            mgr.NetworkError += new SettingEventHandler(this.ForwardWhenNoAnswerCtrl.ErrorHandler);
            mgr.NetworkError += new SettingEventHandler(this.ForwardWhenBusyCtrl.ErrorHandler);
            mgr.NetworkError += new SettingEventHandler(this.ForwardWhenUnreachableCtrl.ErrorHandler);

            // Removing each handler before adding it keeps at most one subscription, so one
            // failure shows one dialog.
            mgr.ReadingNetworkErrorin4G -= PromptUserReadingNetworErrorin4G;
            mgr.ReadingNetworkErrorin4G += PromptUserReadingNetworErrorin4G;
            mgr.SettingNetworkErrorin4G -= PromptUserSettingNetworErrorin4G;
            mgr.SettingNetworkErrorin4G += PromptUserSettingNetworErrorin4G;

            // This handler is registered before the controls' success handlers, and delegates run
            // in subscription order, so the three conditional controls are collapsed or expanded
            // before ForwardAllCallsCtrl handles its own value.
            mgr.Success += (o, e) =>
            {
                if (e.Setting == SettingKind.ForwardAllCalls)
                {
                    // A null, empty or whitespace value is taken as forward-all being off, so the
                    // three conditional controls are expanded and reloaded; any other value
                    // collapses them.
                    if (String.IsNullOrWhiteSpace(e.Value))
                    {
                        this.ForwardWhenNoAnswerCtrl.Minimize(false);
                        // The manager's flags are kept in step with the collapsed state of each
                        // control.
                        mgr.IsMinimizedForwardWhenNoAnswer = false;
                        this.ForwardWhenBusyCtrl.Minimize(false);
                        mgr.IsMinimizedForwardWhenBusy = false;
                        this.ForwardWhenUnreachableCtrl.Minimize(false);
                        mgr.IsMinimizedForwardWhenUnreachable = false;
                        // While a refresh is already running, the three kinds are not requested
                        // again; a refresh started in OnNavigatedTo already lists them whenever
                        // forwarding is shown.
                        if (!mgr.IsRefreshing)
                            mgr.Refresh(new List<SettingKind>() {SettingKind.ForwardWhenNoAnswer, SettingKind.ForwardWhenBusy, SettingKind.ForwardWhenUnreachable});
                    }
                    else
                    {
                        this.ForwardWhenNoAnswerCtrl.Minimize(true);
                        mgr.IsMinimizedForwardWhenNoAnswer = true;
                        this.ForwardWhenBusyCtrl.Minimize(true);
                        mgr.IsMinimizedForwardWhenBusy = true;
                        this.ForwardWhenUnreachableCtrl.Minimize(true);
                        mgr.IsMinimizedForwardWhenUnreachable = true;
                    }
                }
            };

            mgr.Success += new SettingEventHandler(this.CallWaitingCtrl.SuccessHandler);
            mgr.Success += new SettingEventHandler(this.ForwardAllCallsCtrl.SuccessHandler);
            mgr.Success += new SettingEventHandler(this.ForwardWhenNoAnswerCtrl.SuccessHandler);
            mgr.Success += new SettingEventHandler(this.ForwardWhenBusyCtrl.SuccessHandler);
            mgr.Success += new SettingEventHandler(this.ForwardWhenUnreachableCtrl.SuccessHandler);

            mgr.NetworkDone += (o, e) => CallWaitingCtrl.IsEnabled = true;
            mgr.NetworkDone += (o, e) => ForwardAllCallsCtrl.IsEnabled = true;
            mgr.NetworkDone += (o, e) => ForwardWhenNoAnswerCtrl.IsEnabled = true;
            mgr.NetworkDone += (o, e) => ForwardWhenBusyCtrl.IsEnabled = true;
            mgr.NetworkDone += (o, e) => ForwardWhenUnreachableCtrl.IsEnabled = true;
            #endregion

            App.Log("CallSettingsPage: Initialize CallWaitingControl");
            this.CallWaitingCtrl.Setting = SettingKind.CallWaiting;
            // User toggles go straight to the manager's UpdateSetting with the kind and "1" or
            // "0".
            this.CallWaitingCtrl.SettingChanged += new SettingEventHandler(this.mgr.UpdateSetting);

            App.Log("CallSettingsPage: Initialize ForwardAllCallsControl");
            this.ForwardAllCallsCtrl.EnableForwarding.Content = AppResources.NwwpNetworkForwardAllCallsTitleText;
            // All four forwarding controls get the same page application bar, whose two buttons
            // are labelled in BuildLocalizedApplicationBar.
            this.ForwardAllCallsCtrl.AppBar = this.ApplicationBar;
            this.ForwardAllCallsCtrl.Setting = SettingKind.ForwardAllCalls;
            this.ForwardAllCallsCtrl.SettingChanged += new SettingEventHandler(mgr.UpdateSetting);
            // Each forwarding control can ask the page to scroll it into view, and
            // ListPicker_EnsureVisible handles the requests from all four.
            this.ForwardAllCallsCtrl.EnsureVisibility -= ListPicker_EnsureVisible;
            this.ForwardAllCallsCtrl.EnsureVisibility += ListPicker_EnsureVisible;

            App.Log("CallSettingsPage: Initialize ForwardWhenNoAnswerControl");
            this.ForwardWhenNoAnswerCtrl.EnableForwarding.Content = AppResources.NwwpNetworkWhenDontAnswerOptionText;
            this.ForwardWhenNoAnswerCtrl.AppBar = this.ApplicationBar;
            this.ForwardWhenNoAnswerCtrl.Setting = SettingKind.ForwardWhenNoAnswer;
            this.ForwardWhenNoAnswerCtrl.SettingChanged += new SettingEventHandler(mgr.UpdateSetting);
            this.ForwardWhenNoAnswerCtrl.EnsureVisibility -= ListPicker_EnsureVisible;
            this.ForwardWhenNoAnswerCtrl.EnsureVisibility += ListPicker_EnsureVisible;

            App.Log("CallSettingsPage: Initialize ForwardWhenBusyControl");
            this.ForwardWhenBusyCtrl.EnableForwarding.Content = AppResources.NwwpNetworkWhenBusyOptionText;
            this.ForwardWhenBusyCtrl.AppBar = this.ApplicationBar;
            this.ForwardWhenBusyCtrl.Setting = SettingKind.ForwardWhenBusy;
            this.ForwardWhenBusyCtrl.SettingChanged += new SettingEventHandler(mgr.UpdateSetting);
            this.ForwardWhenBusyCtrl.EnsureVisibility -= ListPicker_EnsureVisible;
            this.ForwardWhenBusyCtrl.EnsureVisibility += ListPicker_EnsureVisible;

            App.Log("CallSettingsPage: Initialize ForwardWhenUnreachableControl");
            this.ForwardWhenUnreachableCtrl.EnableForwarding.Content = AppResources.NwwpNetworkWhenOutOfReachOptionText;
            this.ForwardWhenUnreachableCtrl.AppBar = this.ApplicationBar;
            this.ForwardWhenUnreachableCtrl.Setting = SettingKind.ForwardWhenUnreachable;
            this.ForwardWhenUnreachableCtrl.SettingChanged += new SettingEventHandler(mgr.UpdateSetting);
            this.ForwardWhenUnreachableCtrl.EnsureVisibility -= ListPicker_EnsureVisible;
            this.ForwardWhenUnreachableCtrl.EnsureVisibility += ListPicker_EnsureVisible;
        }

        /// <summary>
        /// Shown when the manager reports a failure while reading settings; the setting failure
        /// prompt below uses the same dialog with a different title.
        /// </summary>
        void PromptUserReadingNetworErrorin4G(object sender, EventArgs e)
        {
            string title = AppResources.NwwpNetworkUseOnly3GDialogReadTitleText;
            string closeText = AppResources.NwwpNetworkDialogCloseButtonText;
            NetworkErrorin4G.Show(this, title, closeText);
        }

        void PromptUserSettingNetworErrorin4G(object sender, EventArgs e)
        {
            string title = AppResources.NwwpNetworkUseOnly3GDialogChangeTitleText;
            string closeText = AppResources.NwwpNetworkDialogCloseButtonText;
            NetworkErrorin4G.Show(this, title, closeText);
        }

        /// <summary>
        /// Multiplies the current sizes, so a second call would scale them again; the constructor
        /// calls it once, and only on full HD screens.
        /// </summary>
        private void ResizeFonts()
        {
            //setting font size multipliers
            this.CallWaitingCtrl.CallWaitingHeader.FontSize = this.CallWaitingCtrl.CallWaitingHeader.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;
            this.CallWaitingCtrl.CallWaitingStatus.FontSize = this.CallWaitingCtrl.CallWaitingStatus.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;
            this.CallForwardingHeader.FontSize = this.CallForwardingHeader.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;

            this.ForwardAllCallsCtrl.FontSize = this.ForwardAllCallsCtrl.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardAllCallsCtrl.EnableForwarding.FontSize = this.ForwardAllCallsCtrl.EnableForwarding.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;

            this.ForwardWhenNoAnswerCtrl.FontSize = this.ForwardWhenNoAnswerCtrl.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardWhenNoAnswerCtrl.EnableForwarding.FontSize = this.ForwardWhenNoAnswerCtrl.EnableForwarding.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;

            this.ForwardWhenBusyCtrl.FontSize = this.ForwardWhenBusyCtrl.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardWhenBusyCtrl.EnableForwarding.FontSize = this.ForwardWhenBusyCtrl.EnableForwarding.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;

            this.ForwardWhenUnreachableCtrl.FontSize = this.ForwardWhenUnreachableCtrl.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;
            this.ForwardWhenUnreachableCtrl.EnableForwarding.FontSize = this.ForwardWhenUnreachableCtrl.EnableForwarding.FontSize * (Application.Current as App).FullHDFontSizeMultiplier;
            // Thickness is a struct, so the margin is copied, changed and assigned back; assigning
            // to ContentPanel.Margin.Top directly would not compile.
            Thickness margins = ContentPanel.Margin;
            margins.Top += 9;
            ContentPanel.Margin = margins;
        }

        /// <summary>
        /// Scrolls SV so that the top of the sender lines up with the top of the viewport, clamped
        /// to the scrollable range.
        /// </summary>
        private void ListPicker_EnsureVisible(object sender, EventArgs e)
        {
            // Layout is forced first so that the extent and positions reflect any size change the
            // sender has just made.
            ContentPanel.UpdateLayout();
            double maxOffset = SV.ExtentHeight - SV.ViewportHeight;
            // The origin of SV in the sender's coordinates is minus the sender's distance below
            // the viewport top. For example, with VerticalOffset 100 and the sender 250 below the
            // top, the transform gives -250 and childPos is 350.
            double childPos = SV.VerticalOffset - SV.TransformToVisual(sender as UIElement).Transform(new Point(0, 0)).Y;
            // With an extent of 1000 and a viewport of 800, maxOffset is 200, so 350 is cut to
            // 200; a sender above the start of the content gives a negative value, which becomes
            // 0.
            if (childPos > maxOffset)
                childPos = maxOffset;
            else if (childPos < 0)
                childPos = 0;
            SV.ScrollToVerticalOffset(childPos);
        }

        private void BuildLocalizedApplicationBar()
        {
            App.Log("CallSettingsPage/BuildLocalizedApplicationBar");
            // Relies on the page's application bar holding at least two icon buttons in these
            // positions; the first gets the confirm label and the second the cancel label.
            ApplicationBarIconButton appBarCallsForwardConfirmIcon = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];
            if (appBarCallsForwardConfirmIcon != null)
            {
                appBarCallsForwardConfirmIcon.Text = AppResources.NwwpNetworkCallsForwardCallsAppBarConfirmIcon;
            }
            ApplicationBarIconButton appBarCallsForwardCancelIcon = (ApplicationBarIconButton)this.ApplicationBar.Buttons[1];
            if (appBarCallsForwardCancelIcon != null)
            {
                appBarCallsForwardCancelIcon.Text = AppResources.NwwpNetworkCallsForwardCallsAppBarCancelIcon;
            }
        }

        // Handle navigation to the page
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            App.Log("CallSettingsPage/OnNavigatedTo: base.OnNavigatedTo");
            base.OnNavigatedTo(e);
            App.CurrentScreen = "CallSettingPage";
            
            // With purgeBackStack=true in the query, back entries are removed one at a time, most
            // recent first, until the back stack is empty, so Back no longer returns to earlier
            // pages.
            if (NavigationContext.QueryString.ContainsKey("purgeBackStack") && NavigationContext.QueryString["purgeBackStack"] == "true")
            {
                App.Log("CallSettingsPage/OnNavigatedTo: PurgeBackStack");
                while (this.NavigationService.BackStack.Any())
                {
                    this.NavigationService.RemoveBackEntry();
                }
            }

            App.Log("CallSettingsPage/OnNavigatedTo: Refresh Visibility");
            // The view model writes both flags through ref, deciding which groups are shown and
            // loaded.
            viewModel.RefreshVisibilities(ref ShowCallWaiting, ref ShowCallForwarding);

            #region setup network - start
            // The order is call waiting first, then forward-all and the three conditional kinds;
            // if neither group is shown, the list stays empty but is still passed to Refresh
            // unless the page was reached by Back.
            List<SettingKind> kinds = new List<SettingKind>();
            if (ShowCallWaiting)
                kinds.Add(SettingKind.CallWaiting);
            if (ShowCallForwarding)
            {
                kinds.Add(SettingKind.ForwardAllCalls);
                kinds.Add(SettingKind.ForwardWhenNoAnswer);
                kinds.Add(SettingKind.ForwardWhenBusy);
                kinds.Add(SettingKind.ForwardWhenUnreachable);
            }
            
            // Interop does not like being refreshed a lot, so ignore page transitions when in backstack
            if (e.NavigationMode != NavigationMode.Back)
            {
                App.Log("CallSettingsPage/OnNavigatedTo: Delay before refreshing");
                App.Log("CallSettingsPage/OnNavigatedTo: Refresh Settings");
                mgr.Refresh(kinds);
            }
            #endregion - end
        }
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            App.Log("CallSettingsPage/OnNavigatedFrom");
            base.OnNavigatingFrom(e);
        }

    }
}
