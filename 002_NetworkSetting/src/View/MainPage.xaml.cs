/*
 * Code-behind for the network settings page: a femtocell search, a Force 3G switch, an SMS
 * encoding picker, navigation to the call settings pages and pinning a Start tile. The constructor
 * wires SearchManager events to handlers that drive the system tray progress indicator and show
 * prompts, and sets the shared App.gViewModel as DataContext. Each OnNavigatedTo subscribes to
 * view-model events, refreshes the panels and records the starting Force 3G value and SMS mode.
 * OnNavigatingFrom compares the current values against those to log analytics, then unsubscribes.
 * RefreshSMSEncodingPanel and the picker's SelectionChanged handler share the ForcedEncodingChange
 * flag to tell a revert from a user choice.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using NetworkSetting.Resources;
using NetworkSetting.Utils; 
using Microsoft.Phone.Tasks;

namespace NetworkSetting
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set to true by RefreshSMSEncodingPanel when the stored mode matches no picker item.
        /// While true, the next SelectionChanged is handled as a revert rather than a user choice,
        /// and that handler clears it again.
        /// </summary>
        private bool ForcedEncodingChange = false;
        /// <summary>
        /// Captured on every OnNavigatedTo from RefreshForce3G. ReportForce3GChange compares the
        /// registry value against it on leaving, so analytics records only a real change made
        /// during the visit.
        /// </summary>
        private bool initialForce3G;
        /// <summary>
        /// Mode read by RefreshSMSEncodingPanel, stored even when the panel stays hidden.
        /// ReportSmsEncodingChange compares the selected item's Mode against it.
        /// </summary>
        private int initialSmsMode;

        // ProgressIndicator Text Value
        private string ProgressBarText;

        // Search Manager instance
        private SearchManager searchmgr;

        // Message Prompt Instance
        private MessageBoxQuery MessageBoxQueryInstance;

        /// <summary>
        /// Single-button prompt shared by the restart notices and the femtocell connected message.
        /// </summary>
        private MessageBoxPrompt MessageBoxPromptInstance;

        // Dual call Status prompt.
        private MessageBoxPrompt SIMChangedPrompt;

        // Dual call initialization failed prompt.
        private MessageBoxPrompt OemCanInitializationFailedPrompt;

        public MainPage()
        {
            App.Log("MainPage: InitializeComponent");
            InitializeComponent();

            // On full HD screens the fonts are scaled before any other setup.
            if ((Application.Current as App).IsResolutionFullHD)
            {
                ResizeFonts();
            }

            searchmgr = new SearchManager();
            DataContext = App.gViewModel;

            MessageBoxQueryInstance = new MessageBoxQuery();
            MessageBoxPromptInstance = new MessageBoxPrompt();
            SIMChangedPrompt = new MessageBoxPrompt();
            OemCanInitializationFailedPrompt = new MessageBoxPrompt();

            LayoutRoot.FlowDirection = App.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            BuildLocalizedApplicationBar();

            App.Log("MainPage: Initialize FemtocellSearchPanel");
            // The search button and the failure query's Retry both go to StartSearchHandler. The
            // SearchManager events then move the page through connecting, connected or failed
            // states.
            FemtoCellSearchButton.Click += StartSearchHandler;
            searchmgr.SearchConnectingState += SearchConnectingStateHandler;
            searchmgr.SearchConnectedState += SearchConnectedStateHandler;
            searchmgr.SearchFailedState += ConnectionFailedStateHandler;
            searchmgr.ChangeSearchText += ChangeProgressIndicatorString;
            MessageBoxQueryInstance.MessageBoxQueryCancled += MessageQueryCancledHandler;
            MessageBoxQueryInstance.MessageBoxQueryRetry += StartSearchHandler;

            App.Log("MainPage: Initialize Force3G");
            Force3GSwitch.Checked += new EventHandler<RoutedEventArgs>(Force3G_Toggled);
            Force3GSwitch.Unchecked += new EventHandler<RoutedEventArgs>(Force3G_Toggled);

            App.Log("MainPage: Initialize SMSEncoding");
            // Items carry the Mode values 0, 1 and 4. RefreshSMSEncodingPanel matches the stored
            // mode against Mode, and index 1 ("Reduced") is the fallback it selects when nothing
            // matches.
            SMSEncodingListPicker.Items.Clear();
            SMSEncodingListPicker.Items.Add(new EncodingOption(0, "Full", AppResources.NwwpNetworkOptionListItemFullText));
            SMSEncodingListPicker.Items.Add(new EncodingOption(1, "Reduced", AppResources.NwwpNetworkOptionListItemReducedText));
            SMSEncodingListPicker.Items.Add(new EncodingOption(4, "Turksih", AppResources.NwwpNetworkOptionListItemOptimisedTurkishText));
            SMSEncodingListPicker.SelectionChanged += SMSEncodingListPicker_SelectionChanged;

            ProgressBarText = AppResources.NwwpNetworkSearchingProgressFirstText;

            // Removing before adding keeps SIMChangedHandler attached to this prompt at most once.
            // Both the SIM changed and the SIM removal prompts use SIMChangedPrompt, so OK on
            // either one leads to the dual call settings page.
            SIMChangedPrompt.MessageBoxPromptOk -= SIMChangedHandler;
            SIMChangedPrompt.MessageBoxPromptOk += SIMChangedHandler;
        }

        ////------------------------------------------
        private void ResizeFonts()
        {
            // Resize FontSize for Toggle button
            String HeaderString = Force3GSwitch.Header as String;
            // The string header is swapped for a TextBlock holding the same text, so the header
            // font size can be set apart from the switch's own font size.
            Force3GSwitch.Header = new TextBlock();
            (Force3GSwitch.Header as TextBlock).Text = HeaderString;
            (Force3GSwitch.Header as TextBlock).FontSize = ((double)Resources["PhoneFontSizeNormal"]) *
                                                           (Application.Current as App).FullHDFontSizeMultiplier;
            Force3GSwitch.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;

            CallSettingsHeader.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;

            // Resize FontSize for Device Options panel
            SmsEncodingHeader.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;

            // Resize FontSize for Device Options Info text
            SmsEncodingInfoText.FontSize *= (Application.Current as App).FullHDFontSizeMultiplier;

            // Thickness is a struct, so the margin is copied, its Top changed, and the copy
            // assigned back; changing a field of the returned value would not touch the panel.
            Thickness SPMargin = ContentPanel.Margin;
            SPMargin.Top += 9;
            ContentPanel.Margin = SPMargin;
        }

        /// <summary>
        /// Opens the dual call settings page with id=SIMChanged so that page knows it was reached
        /// from a SIM change prompt.
        /// </summary>
        private void SIMChangedHandler(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/View/DualCallSettingsPage.xaml?id=SIMChanged", UriKind.Relative));
        }


        //------------------------------------------------------------------

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Subscribed on every visit. OnNavigatingFrom removes them, so repeat visits do not
            // stack handlers, and only the page shown prompts for SIM changes and removals.
            App.gViewModel.MainPageData.StopProgressBar += StopProgressBar;
            App.gViewModel.PromptUserForSIMChanges += PromptUserForSIMChangesHandler;
            App.gViewModel.PromptUserForSIMRemoval += PromptUserForSIMRemovalHandler;

            // Refreshes the per-slot friendly names only when returning via Back, and only for
            // slots marked inserted.
            if (NavigationMode.Back == e.NavigationMode)
            {
                // Backup and restore may have affected the call settings page's data.
                if (App.gViewModel.CallSettingsPageData.Uicc1Inserted)
                {
                    App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID1, 1);
                    // Falls back to the SPN when no friendly name is returned. Example:
                    // RefreshFriendlyName gives "" and SPN1 is non-empty, so the name becomes
                    // SPN1; if both are empty the name stays empty. The substring then mirrors the
                    // name.
                    if (string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1FriendlyName) && !String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN1))
                    {
                        App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.gViewModel.CallSettingsPageData.SPN1;
                    }
                    App.gViewModel.CallSettingsPageData.Uicc1SubString = App.gViewModel.CallSettingsPageData.Uicc1FriendlyName;
                }
                if (App.gViewModel.CallSettingsPageData.Uicc2Inserted)
                {
                    App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID2, 2);
                    if (string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2FriendlyName) && !String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN2))
                    {
                        App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.gViewModel.CallSettingsPageData.SPN2;
                    }
                    App.gViewModel.CallSettingsPageData.Uicc2SubString = App.gViewModel.CallSettingsPageData.Uicc2FriendlyName;
                }


            }
            // A purgeBackStack=true query clears the whole back stack, so Back from this page
            // leaves the app instead of returning to earlier pages.
            if (NavigationContext.QueryString.ContainsKey("purgeBackStack") &&
                NavigationContext.QueryString["purgeBackStack"] == "true")
            {
                App.Log("MainPage/OnNavigatedTo: PurgeBackStack");
                while (NavigationService.BackStack.Any())
                {
                    NavigationService.RemoveBackEntry();
                }
            }

            App.CurrentScreen = "MainPage";
            // A fresh indeterminate indicator is set on every visit. SetProgressIndicator checks
            // for null before touching it.
            SystemTray.ProgressIndicator = new ProgressIndicator();
            SystemTray.ProgressIndicator.IsIndeterminate = true;
            // The progress bar is shown only while the call settings panel refresh has not
            // finished; StopProgressBar hides it when the view model raises that event.
            if (!App.gViewModel.MainPageData.RefreshCallSettingPanelIsDone)
            {
                ProgressBarManager.SetProgressBarVisibility(true);
            }

            // Refresh Femtocell Search Panel
            App.gViewModel.RefreshFemtocellSearch();
            // The search button's enabled state comes from what SearchManager reports for the main
            // view.
            App.gViewModel.SetFemtoCellSearchEnabled(searchmgr.RefreshFemtoCellMainView());

            // Refresh Call Settings Panel and actionbar button appearance. Also refreshes Radio Cut Sequence Status.
            initialForce3G = App.gViewModel.RefreshForce3G();
            App.gViewModel.RefreshCallSettingsPanelExists();
            RefreshSMSEncodingPanel();
            App.gViewModel.IsVOLTEEnabled();
            App.gViewModel.RefreshVoiceCallCounterPannel();

            // When redirected from the call settings page, the call settings panel is refreshed
            // and the back stack emptied, so Back does not return to the page that redirected
            // here.
            if (NavigationContext.QueryString.ContainsKey("id") &&
                NavigationContext.QueryString["id"] == "RedirectedFromCallSetting")
            {
                App.gViewModel.RefreshCallSettingsPanel();
                while (NavigationService.BackStack.Any())
                {
                    NavigationService.RemoveBackEntry();
                }
            }
            App.AnalyticsDomainLog("Initialized");
            // The first app bar button is the pin button. It is disabled while a matching tile
            // exists and is checked again on every visit, so a tile deleted elsewhere re-enables
            // it.
            ApplicationBarIconButton appbarPinButton = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            if (appbarPinButton != null)
            {
                appbarPinButton.IsEnabled = !IsTileCreated();
            }
        }

        /// <summary>
        /// Both reports run before the handlers are removed, while the picker and registry still
        /// hold the values chosen during this visit.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            ReportForce3GChange();
            ReportSmsEncodingChange();

            // Pairs with the subscriptions in OnNavigatedTo.
            App.gViewModel.MainPageData.StopProgressBar -= StopProgressBar;
            App.gViewModel.PromptUserForSIMChanges -= PromptUserForSIMChangesHandler;
            App.gViewModel.PromptUserForSIMRemoval -= PromptUserForSIMRemovalHandler;
            base.OnNavigatingFrom(e);
        }

        // Prompt Message for Dual sim Changed state
        private void PromptUserForSIMChangesHandler(object sender, EventArgs e)
        {
            string title = AppResources.NwwpNetworkChangedSIMDialogTitleText;
            string prompt = AppResources.NwwpNetworkChangedSIMDialogText;
            string buttonText = AppResources.NwwpNetworkDialogOkButtonText;

            // Uses SIMChangedPrompt, so pressing OK runs SIMChangedHandler and navigates to the
            // dual call settings page.
            SIMChangedPrompt.Show(this, title, prompt, buttonText);
        }

        // Prompt Message for Dual sim removed state 
        private void PromptUserForSIMRemovalHandler(object sender, EventArgs e)
        {
            string title = AppResources.NwwpNetworkRemovedSIMDialogTitleText;
            string prompt = AppResources.NwwpNetworkSmartDualSIMTurnedOffText;
            string buttonText = AppResources.NwwpNetworkDialogOkButtonText;

            // Shares SIMChangedPrompt with the SIM change prompt, so OK here also navigates to the
            // dual call settings page.
            SIMChangedPrompt.Show(this, title, prompt, buttonText);
        }

        // Hide ProgressBar
        void StopProgressBar(object sender, EventArgs e)
        {
            App.Log("MainPage: StopProgressBar");
            ProgressBarManager.SetProgressBarVisibility(false);
            // The menu is enabled only when cellular initialization succeeded, and an error prompt
            // follows only when UICC data initialization failed; both checks run each time the bar
            // is hidden.
            if (App.gViewModel.MainPageData.OemCellularInitializationSucceeded == true)
            {
                ApplicationBar.IsMenuEnabled = true;
            }
            if (App.gViewModel.MainPageData.UiccDataInitializationSucceeded == false)
            {
                InitializationFailureHandler();
            }
        }

        // Prompt when Dual Cellular Data plugin initialization fails
        void InitializationFailureHandler()
        {
            App.Log("MainPage: PromptUserInitializationFailed");

            string title = AppResources.NwwpNetworkDualSIMDialogErrorTitleText;
            string buttonText = AppResources.NwwpNetworkDialogOkButtonText;
            string prompt = AppResources.NwwpNetworkDualSIMDialogGeneralErrorText;

            OemCanInitializationFailedPrompt.Show(this, title, prompt, buttonText);
        }

        /// <summary>
        /// Disables the search button for the length of the attempt and shows the indicator with
        /// the current text, which ChangeProgressIndicatorString may have switched.
        /// </summary>
        private void SearchConnectingStateHandler(object sender, EventArgs e)
        {
            App.Log("MainPage: SearchConnectingStateHandler");
            App.gViewModel.SetFemtoCellSearchEnabled(false);
            SetProgressIndicator(true, ProgressBarText);
        }

        /// <summary>
        /// Resets the text to the first message so the next search starts from it, re-enables
        /// search, hides the indicator and shows the connected prompt.
        /// </summary>
        private void SearchConnectedStateHandler(object sender, EventArgs e)
        {
            App.Log("MainPage: SearchConnectedStateHandler");
            ProgressBarText = AppResources.NwwpNetworkSearchingProgressFirstText;
            App.gViewModel.SetFemtoCellSearchEnabled(true);
            SetProgressIndicator(false, null);

            string title = AppResources.NwwpNetworkATTConnectedDialogTitleText;
            string prompt = AppResources.NwwpNetworkATTConnectedDialogText;
            string buttonText = AppResources.NwwpNetworkDialogOkButtonText;

            MessageBoxPromptInstance.Show(this, title, prompt, buttonText);
        }

        /// <summary>
        /// Search stays disabled here. It is re-enabled by MessageQueryCancledHandler if the user
        /// cancels, while Retry starts a new search through StartSearchHandler.
        /// </summary>
        private void ConnectionFailedStateHandler(object sender, EventArgs e)
        {
            App.Log("MainPage: ConnectionFailedStateHandler");
            ProgressBarText = AppResources.NwwpNetworkSearchingProgressFirstText;
            SetProgressIndicator(false, null);

            string title = AppResources.NwwpNetworkATTNotConnectedDialogTitleText;
            string prompt = AppResources.NwwpNetworkATTNotConnectedDialogText;

            MessageBoxQueryInstance.Show(this, title, prompt);
            App.AnalyticsDomainLog("Connection Attempt to Carrier FemtoCell failed");
        }

        private void MessageQueryCancledHandler(object sender, EventArgs e)
        {
            App.gViewModel.SetFemtoCellSearchEnabled(true);
            App.Log("MainPage: MessageQueryCancledHandler");
        }

        private void StartSearchHandler(object sender, EventArgs e)
        {
            App.Log("MainPage: StartSearchHandler");
            searchmgr.FemtoCellSearchStart();
            App.AnalyticsUserLog("Carrier SearchButton_Clicked");
        }


        /// <summary>
        /// Visibility and the indeterminate animation always follow isVisible together. Text is
        /// replaced only when non-empty, so passing null keeps the previous text.
        /// </summary>
        private static void SetProgressIndicator(bool isVisible, string TextVisible)
        {
            App.Log("MainPage: SetProgressIndicator");
            if (SystemTray.ProgressIndicator != null)
            {
                SystemTray.ProgressIndicator.IsIndeterminate = isVisible;
                SystemTray.ProgressIndicator.IsVisible = isVisible;
                if (!String.IsNullOrEmpty(TextVisible))
                {
                    SystemTray.ProgressIndicator.Text = TextVisible;
                }
            }
        }

        /// <summary>
        /// Alternates the stored text on each ChangeSearchText event: first, second, first again.
        /// Only the field changes; the indicator shows it on the next connecting state.
        /// </summary>
        private void ChangeProgressIndicatorString(object sender, EventArgs e)
        {
            App.Log("MainPage: ProgressIndicatorString");
            ProgressBarText =
                ProgressBarText == AppResources.NwwpNetworkSearchingProgressFirstText
                    ? AppResources.NwwpNetworkSearchingProgressSecondText
                    : AppResources.NwwpNetworkSearchingProgressFirstText;
        }

        /// <summary>
        /// Handles both Checked and Unchecked. IsChecked is a nullable bool, so null counts as
        /// unchecked. The restart prompt appears only when the view model accepts the change.
        /// </summary>
        private void Force3G_Toggled(object sender, RoutedEventArgs e)
        {
            bool bChecked = Force3GSwitch.IsChecked == true;
            bool bProceed = App.gViewModel.SetForce3GToggled(bChecked);
            if (!bProceed)
            {
                return;
            }

            string title = AppResources.NwwpNetworkRestartDialogTitleText;
            string prompt = AppResources.NwwpNetworkRestartDialogText;
            string buttonText = AppResources.NwwpNetworkDialogOkButtonText;

            MessageBoxPromptInstance.Show(this, title, prompt, buttonText);
        }

        /// <summary>
        /// Logs "Force3G_Enabled" or "Force3G_Disabled" only when the registry value differs from
        /// the one read on arrival.
        /// </summary>
        private void ReportForce3GChange()
        {
            App.Log("MainPage: Report Force3G Change");
            bool current = App.gViewModel.GetForce3GRegistryValue();
            if (current != initialForce3G)
            {
                App.AnalyticsUserLog(string.Format("Force3G_{0}", current ? "Enabled" : "Disabled"));
            }
        } 

        #region SMSEncooding Handlers

        /// <summary>
        /// A device with a second UICC slot gets the dual call settings page; otherwise the single
        /// call settings page opens.
        /// </summary>
        private void CallSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            App.AnalyticsUserLog("CallSettingButton_Clicked");
            if (!App.gViewModel.CallSettingsPageData.UiccSlot2Exists)
            {
                NavigationService.Navigate(new Uri("/View/CallSettingsPage.xaml", UriKind.Relative));
            }
            else
            {
                NavigationService.Navigate(new Uri("/View/DualCallSettingsPage.xaml", UriKind.Relative));
            }
        }


        /// <summary>
        /// Detaches the SelectionChanged handler while choosing the item for the stored mode, so
        /// this programmatic selection neither writes the setting nor shows a prompt. The handler
        /// is attached again before the fallback, so the fallback selection does run it, with
        /// ForcedEncodingChange set.
        /// </summary>
        private void RefreshSMSEncodingPanel()
        {
            App.Log("MainPage: Refresh SMSEncodingPanel");

            SMSEncodingListPicker.SelectionChanged -= SMSEncodingListPicker_SelectionChanged;
            int currentMode = 0;

            // The view model fills currentMode through the ref argument and returns whether the
            // panel should be shown. The mode is recorded before the visibility check.
            bool bVisible = App.gViewModel.RefreshSMSEncodingPanelDataVisibility(ref currentMode);
            initialSmsMode = currentMode;
            if (!bVisible)
            {
                return;
            }

            App.gViewModel.SetSmsSettingsPanelVisibility(Visibility.Visible);
            // Example: stored mode 4 matches the Turkish item, the flag is cleared and the item is
            // selected silently. Stored mode 2 matches nothing, the flag stays true, and selecting
            // index 1 makes the handler show the revert prompt and write mode 1.
            ForcedEncodingChange = true;
            foreach (EncodingOption i in SMSEncodingListPicker.Items)
            {
                if (i.Mode == currentMode)
                {
                    ForcedEncodingChange = false;
                    SMSEncodingListPicker.SelectedItem = i;
                    break;
                }
            }
            SMSEncodingListPicker.SelectionChanged += SMSEncodingListPicker_SelectionChanged;
            if (ForcedEncodingChange)
            {
                SMSEncodingListPicker.SelectedIndex = 1;
            }
        }

        private void SMSEncodingListPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EncodingOption removed = null;
            EncodingOption added = null;

            // Only the first removed and first added items are used; either may stay null.
            if ((e.RemovedItems != null) && (e.RemovedItems.Count > 0))
            {
                removed = e.RemovedItems[0] as EncodingOption;
            }
            if ((e.AddedItems != null) && (e.AddedItems.Count > 0))
            {
                added = e.AddedItems[0] as EncodingOption;
            }

            if (!ForcedEncodingChange)
            {
                // Changes value only if there is a change.For the first time, after the select item triggers this event.
                if (added == null || (added == removed))
                    return;
            }

            // Revert path: shows the revert notice, writes the fallback mode through the native
            // layer, clears the flag so later selections count as user changes, and logs a domain
            // event.
            if (ForcedEncodingChange)
            {
                string title = AppResources.NwwpNetworkRestartDialogTitleText;
                string prompt = AppResources.NwwpNetworkRestartReverterDialogText;
                string buttonText = AppResources.NwwpNetworkDialogOkButtonText;

                MessageBoxPromptInstance.Show(this, title, prompt, buttonText);
                App.Native.SetSMSEncoding(added.Mode);
                ForcedEncodingChange = false;
                App.AnalyticsDomainLog("SMS encoding reverted to Reduced.");

                return;
            }

            // User path: shows the restart notice, writes the chosen mode through the native layer
            // and logs the option's Name.
            string titleMessage = AppResources.NwwpNetworkRestartDialogTitleText;
            string message = AppResources.NwwpNetworkRestartDialogText;
            string buttonOkText = AppResources.NwwpNetworkDialogOkButtonText;

            MessageBoxPromptInstance.Show(this, titleMessage, message, buttonOkText);
            App.Native.SetSMSEncoding(added.Mode);
            App.AnalyticsUserLog(string.Format("SMS encoding set to {0}", added.Name));
        }

        /// <summary>
        /// Logs "SMSEncoding_" plus the selected option's Name only when its Mode differs from the
        /// mode read on arrival. Relies on the picker's selected item being an EncodingOption.
        /// </summary>
        private void ReportSmsEncodingChange()
        {
            App.Log("MainPage: Report SMS Encoding Change");
            EncodingOption encodingOption = SMSEncodingListPicker.SelectedItem as EncodingOption;
            if (encodingOption.Mode == initialSmsMode)
                return;
            string appNetworkLogUser = string.Format("SMSEncoding_{0}", encodingOption.Name);
            App.AnalyticsUserLog(appNetworkLogUser);
        }
        #endregion

        /// <summary>
        /// Sets the localized texts on the first app bar button and first menu item from
        /// AppResources, in code rather than markup.
        /// </summary>
        private void BuildLocalizedApplicationBar()
        {
            ApplicationBarIconButton appbarPinButton = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            if (appbarPinButton != null)
                appbarPinButton.Text = AppResources.NwwpNetworkPinToStartText;

            ApplicationBarMenuItem infoItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];
            if (infoItem != null)
                infoItem.Text = AppResources.NwwpNetworkOperatorInfoMenuText;
        }
        #region Tile code
        /// <summary>
        /// Builds an iconic tile with a transparent background. If a tile whose URI contains
        /// "NetworkSetting" already exists it is deleted and recreated; either way the new tile
        /// points to this page with id=NetworkSetting, and false means no wide tile size.
        /// </summary>
        private void pinToStart_Click(object sender, EventArgs e)
        {
            IconicTileData TileData = new IconicTileData()
            {
                // The title to display.
                Title = AppResources.AppTile,

                // Relative URIs for the icon images.
                IconImage = new System.Uri("/Images/Icons/Network+_UI_Medium_202.png", UriKind.Relative),
                SmallIconImage = new System.Uri("/Images/Icons/Network+_UI_Small_110.png", UriKind.Relative),

                // The background color for the Tile.
                BackgroundColor = Colors.Transparent
            };

            ShellTile Tile = ShellTile.ActiveTiles.FirstOrDefault(x =>
                x.NavigationUri.ToString().Contains("NetworkSetting"));

            if (Tile != null && Tile.NavigationUri.ToString().Contains("NetworkSetting"))
            {
                Tile.Delete();
                ShellTile.Create(new System.Uri("/View/MainPage.xaml?id=NetworkSetting", UriKind.Relative), TileData, false);
            }
            else
            {
                ShellTile.Create(new System.Uri("/View/MainPage.xaml?id=NetworkSetting", UriKind.Relative), TileData, false);
            }

            App.AnalyticsUserLog("pinToStartButton_Clicked");
        }
        /// <summary>
        /// Reports whether any active tile's navigation URI contains "NetworkSetting", which the
        /// tile made by pinToStart_Click does through its query string. It stops at the first
        /// match.
        /// </summary>
        public static bool IsTileCreated()
        {
            bool istilecreated = false;
            var tiles = ShellTile.ActiveTiles;
            foreach (ShellTile tile in tiles)
            {
                var navigationUri = tile.NavigationUri.ToString();
                if (navigationUri.Contains("NetworkSetting"))
                {
                    istilecreated = true;
                    break;
                }
            }
            return istilecreated;
        }
        #endregion
        /// <summary>
        /// The operator info menu item opens the main SIM page.
        /// </summary>
        private void OperatorInfoMenuItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/View/MainSIMPage.xaml", UriKind.Relative));
        }
    }
}
