/*
 * Lets the user choose the number that one dual-SIM call forwarding setting sends calls to, and
 * turn that forwarding on or off. The picker keeps the current number at index 0, next to two
 * action entries that open the contact chooser or an inline text box; each chosen number is turned
 * into a display entry by a contacts search. User changes go out through SettingChanged, tagged
 * with this control's Setting and carrying the number, or an empty string for off. A host drives
 * the status display through the Checking, Saving, Error and Success handlers, which ignore events
 * for another setting or while minimized. The flag setters only take effect on the next
 * SuccessHandler run, which picks the number to show and stores it in isolated storage under the
 * control's Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.UserData;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using NetworkSetting.Resources;
using System.Threading.Tasks;

namespace NetworkSetting
{
    public partial class DualCallForwardingControl : UserControl
    {
        public DualCallForwardingControl()
        {
            InitializeComponent();

            // populate the forwarding choices
            ForwardingChoice.Items.Clear();
            // Index 0 starts as a blank option and is later replaced by the resolved number.
            // Indexes 1 and 2 are the shared static entries that ForwardingChoice_SelectionChanged
            // recognises by reference.
            ForwardingChoice.Items.Add(new ForwardingOption());
            ForwardingChoice.Items.Add(ForwardingOption.SelectContact);
            ForwardingChoice.Items.Add(ForwardingOption.EnterNumber);
            PhoneNumber.Text = string.Empty;

            // These handlers report a change only while the checkbox is enabled. The status
            // handlers below disable it before setting IsChecked, so their own changes stay
            // silent.
            EnableForwarding.Checked += new RoutedEventHandler(EnableForwarding_Checked);
            EnableForwarding.Unchecked += new RoutedEventHandler(EnableForwarding_Unchecked);
        }

        /// <summary>
        /// Buttons[0] and Buttons[1] of this bar are swapped and hooked during number entry. When
        /// it is null, number entry can end only by the text box losing focus.
        /// </summary>
        public IApplicationBar AppBar { get; set; }

        # region Setting Changed event

        /// <summary>
        /// The value is the forwarding number, or string.Empty to turn forwarding off.
        /// SuccessHandler reads an empty value the same way and shows the box unchecked.
        /// </summary>
        public event DualSettingEventHandler SettingChanged;

        #endregion

        #region Ensure visibility event

        /// <summary>
        /// Raised when the picker leaves its normal mode, so a host can scroll the control into
        /// view.
        /// </summary>
        public event EventHandler EnsureVisibility;
        #endregion


        public static string NumberKindLabel(PhoneNumberKind kind)
        {
            // Kinds with no case here return an empty string. In ResolveNumber such a match still
            // sets the name but does not end the contact scan.
            switch (kind)
            {
                case PhoneNumberKind.Work: return AppResources.NwwpNetworkForwardCallTypeWorkText;
                case PhoneNumberKind.Home: return AppResources.NwwpNetworkForwardCallTypeHomeText;
                case PhoneNumberKind.Mobile: return AppResources.NwwpNetworkForwardCallTypeMobileText;
                case PhoneNumberKind.Company: return AppResources.NwwpNetworkForwardCallTypeCompanyText;
                case PhoneNumberKind.Pager: return AppResources.NwwpNetworkForwardCallTypePagerText;
            }
            return string.Empty;
        }

        public static string CleanupNumber(string number)
        {
            StringBuilder sb = new StringBuilder();
            // Keeps decimal digits, and a '+' only when nothing has been kept yet. For example,
            // "+1 (555) 12+3" becomes "+1555123". The input must not be null, because its Length
            // is read.
            for (int i = 0; i < number.Length; i++)
            {
                if (Char.IsDigit(number[i]) || (number[i] == '+' && sb.Length == 0))
                    sb.Append(number[i]);
            }
            return sb.ToString();
        }

        public static bool IsSameNumber(string number1, string number2)
        {
            // Two blank inputs count as equal. A single blank input never matches a non-blank one.
            if (string.IsNullOrWhiteSpace(number1) && string.IsNullOrWhiteSpace(number2))
                return true;
            if (string.IsNullOrWhiteSpace(number1) || string.IsNullOrWhiteSpace(number2))
                return false;

            // cleanup number - + must be as first char only
            string str1 = CleanupNumber(number1);
            string str2 = CleanupNumber(number2);

            // if one has + and other doesn't, ignore whole countrycode
            bool oneHasPlus = str1.StartsWith("+");
            bool otherHasPlus = str2.StartsWith("+");
            // When both or neither start with '+', the cleaned strings must match exactly. For
            // example, "0123" and "123" differ.
            if ((oneHasPlus && otherHasPlus) || (!oneHasPlus && !otherHasPlus))
                return str1.Equals(str2);
            // With only one '+', the trailing min-1 characters are compared, so the country code
            // or trunk prefix is dropped. For example, "+4912345" (8) and "012345" (6) give
            // minlenth 5, and both tails are "12345", so they match.
            int minlenth = Math.Min(str1.Length, str2.Length) - 1;
            str1 = str1.Substring(str1.Length - minlenth);
            str2 = str2.Substring(str2.Length - minlenth);
            return str1.Equals(str2);
        }

        private async void ForwardingChoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ForwardingOption option = ForwardingChoice.SelectedItem as ForwardingOption;
            // The two action entries are compared by reference against the shared static
            // instances, never by value.
            if (option == ForwardingOption.SelectContact)
            {
                if (!String.IsNullOrWhiteSpace(Name))
                    App.AnalyticsUserLog(String.Format("{0}_SelectContact", Name));

                // open contact picker
                string number = CleanupNumber(await SelectContact());
                if (!String.IsNullOrWhiteSpace(number))
                {
                    // replace selection with contact number
                    ForwardingChoice.Items[0] = await ResolveNumber(string.Empty, number);
                    // Selecting index 0 moves the picker off the action entry, whether or not a
                    // number was chosen.
                    ForwardingChoice.SelectedIndex = 0;

                    // Enable forwarding, if needed
                    if (EnableForwarding.IsChecked == true && SettingChanged != null)
                        SettingChanged(this, new DualSettingEventArgs(this.Setting, number));

                    EnableForwarding.IsEnabled = true;
                    EnableForwarding.Foreground = Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush;
                }
                else
                {
                    ForwardingChoice.SelectedIndex = 0;
                }
            }
            else if (option == ForwardingOption.EnterNumber)
            {
                if (!String.IsNullOrWhiteSpace(Name))
                    App.AnalyticsUserLog(String.Format("{0}_EnterNumber", Name));

                // change picker to edittext
                ForwardingChoice.Visibility = System.Windows.Visibility.Collapsed;
                PhoneNumber.Visibility = System.Windows.Visibility.Visible;

                // set icons
                if (AppBar != null)
                    SetAppBarIcons(true);

                // The await ends on confirm, cancel or lost focus. Cancel and lost focus both give
                // back the old text, so an unchanged number is resolved again.
                string number = CleanupNumber(await GetEnteredNumber(PhoneNumber.Text));

                //update app bar
                if (AppBar != null)
                    SetAppBarIcons(false);
                PhoneNumber.Visibility = System.Windows.Visibility.Collapsed;
                ForwardingChoice.Visibility = System.Windows.Visibility.Visible;

                if (!String.IsNullOrWhiteSpace(number))
                {
                    EnableForwarding.IsEnabled = true;
                    EnableForwarding.Foreground = Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush;

                    // replace selection with custom number
                    ForwardingChoice.Items[0] = await ResolveNumber(string.Empty, number);
                    ForwardingChoice.SelectedIndex = 0;

                    // Enable forwarding, if needed
                    if (EnableForwarding.IsChecked == true && SettingChanged != null)
                        SettingChanged(this, new DualSettingEventArgs(this.Setting, number));
                }
                else
                {
                    ForwardingChoice.SelectedIndex = 0;
                }
            }
            else
            {
                if (!String.IsNullOrWhiteSpace(Name))
                    App.AnalyticsUserLog(String.Format("{0}_DefaultForwardingOption", Name));
            }
        }

        private Task<string> SelectContact()
        {
            var tcs = new TaskCompletionSource<string>();

            var chooser = new PhoneNumberChooserTask();
            // The completion check lets only the first callback set the result, since a second
            // SetResult would throw. A chooser that does not return OK yields string.Empty.
            EventHandler<PhoneNumberResult> captureResults = (o, e) => { if (!tcs.Task.IsCompleted) tcs.SetResult(e.TaskResult == TaskResult.OK ? e.PhoneNumber : string.Empty); };
            chooser.Completed += captureResults;
            // The handler is detached once the task finishes, so an old chooser's callback is not
            // kept alive.
            tcs.Task.ContinueWith(t => chooser.Completed -= captureResults);

            // Showing is queued on the dispatcher, so the chooser opens after the current handler
            // has returned.
            this.Dispatcher.BeginInvoke(() => chooser.Show());

            return tcs.Task;
        }

        private Task<string> GetEnteredNumber(string initialNumber)
        {
            var tcs = new TaskCompletionSource<string>();

            string originalNumber = PhoneNumber.Text;
            // Puts the caret at the end of the existing text before focusing, so the user can
            // append digits.
            PhoneNumber.SelectionStart = PhoneNumber.Text.Length;
            PhoneNumber.SelectionLength = 0;
            PhoneNumber.Focus();

            // Confirm returns the raw text, and the caller cleans it. Reject and lost focus
            // restore the text from before editing and return it. Whichever fires first wins,
            // because of the IsCompleted checks.
            EventHandler accept = (o, e) => { if (!tcs.Task.IsCompleted) tcs.SetResult(PhoneNumber.Text); };
            EventHandler reject = (o, e) => { if (!tcs.Task.IsCompleted) { PhoneNumber.Text = originalNumber; tcs.SetResult(originalNumber); } };
            RoutedEventHandler cancel = (o, e) => { if (!tcs.Task.IsCompleted) { PhoneNumber.Text = originalNumber; tcs.SetResult(originalNumber); } };

            PhoneNumber.LostFocus += cancel;
            if (AppBar != null)
                (AppBar.Buttons[0] as ApplicationBarIconButton).Click += accept;
            if (AppBar != null)
                (AppBar.Buttons[1] as ApplicationBarIconButton).Click += reject;

            // The continuation can run off the UI thread, so the handlers are detached through the
            // dispatcher.
            tcs.Task.ContinueWith(t => this.Dispatcher.BeginInvoke(() =>
            {
                PhoneNumber.LostFocus -= cancel;
                if (AppBar != null && AppBar.Buttons.Count > 1)
                    (AppBar.Buttons[0] as ApplicationBarIconButton).Click -= accept;
                if (AppBar != null && AppBar.Buttons.Count > 1)
                    (AppBar.Buttons[1] as ApplicationBarIconButton).Click -= reject;
            }));

            return tcs.Task;
        }

        private Task<ForwardingOption> ResolveNumber(string displayName, string number)
        {
            var tcs = new TaskCompletionSource<ForwardingOption>();

            Contacts conSearch = new Contacts();
            // A blank number returns a blank option at once, without a contacts search.
            if (string.IsNullOrWhiteSpace(number))
            {
                tcs.SetResult(new ForwardingOption());
                return tcs.Task;
            }

            EventHandler<ContactsSearchEventArgs> captureResults = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    ForwardingOption option = new ForwardingOption { Name = displayName, Number = CleanupNumber(number), NumberKind = string.Empty };
                    foreach (var c in e.Results)
                    {
                        // Every call in this class passes an empty displayName, so all search
                        // results are considered.
                        if (string.IsNullOrWhiteSpace(displayName) || c.DisplayName.Equals(displayName))
                        {
                            foreach (var n in c.PhoneNumbers)
                            {
                                string str = CleanupNumber(n.PhoneNumber);
                                // Matching goes through IsSameNumber, so a contact stored as "+49
                                // 12345" can match "012345".
                                if (IsSameNumber(str, number))
                                {
                                    option.Name = c.DisplayName;
                                    option.NumberKind = NumberKindLabel(n.Kind);
                                    break;
                                }
                            }
                        }
                        // The outer loop stops only once a labelled kind is found. A match whose
                        // kind has no label keeps the name, but later contacts may then overwrite
                        // it.
                        if (!string.IsNullOrWhiteSpace(option.NumberKind))
                            break;
                    }
                    // When no contact matched, the cleaned number is shown as the name.
                    if (string.IsNullOrWhiteSpace(option.Name))
                    {
                        if (App.IsRightToLeft())
                        {
                            // U+200E is the left-to-right mark. It keeps the digits and a leading
                            // '+' in order in right-to-left layouts.
                            var prefix = '\u200E';
                            option.Name = prefix + option.Number;
                        }
                        else
                        {
                            option.Name = option.Number;
                        }
                        option.NumberKind = string.Empty;
                    }
                    tcs.SetResult(option);
                }
            };

            conSearch.SearchCompleted += captureResults;
            tcs.Task.ContinueWith(t => conSearch.SearchCompleted -= captureResults);

            // The search starts on the dispatcher after the completion handler has been attached,
            // so its result is never missed.
            this.Dispatcher.BeginInvoke(() => conSearch.SearchAsync(number, FilterKind.PhoneNumber, null));

            return tcs.Task;
        }


        private void EnableForwarding_Checked(object sender, RoutedEventArgs e)
        {
            // The handlers below turn the box only while it is disabled, so only a user's turn is
            // reported.
            if (!EnableForwarding.IsEnabled)
                return;
            if (!String.IsNullOrWhiteSpace(Name))
                App.AnalyticsUserLog(String.Format("{0}_ForwardingEnabled", Name));
            // Sends the number held at index 0. SuccessHandler leaves the box disabled when no
            // number is known, which stops a blank number from being sent here.
            if (SettingChanged != null)
                SettingChanged(this, new DualSettingEventArgs(this.Setting, (ForwardingChoice.Items[0] as ForwardingOption).Number));
        }

        private void EnableForwarding_Unchecked(object sender, RoutedEventArgs e)
        {
            // The same enabled guard as in EnableForwarding_Checked applies here.
            if (!EnableForwarding.IsEnabled)
                return;
            if (!String.IsNullOrWhiteSpace(Name))
                App.AnalyticsUserLog(String.Format("{0}_ForwardingDisabled", Name));
            if (SettingChanged != null)
                SettingChanged(this, new DualSettingEventArgs(this.Setting, string.Empty));
        }

        /// <summary>
        /// Selects which DualSettingEventArgs this control reacts to. All four status handlers
        /// return early when the event's DualSetting differs.
        /// </summary>
        public DualSettingKind Setting { get; set; }
        public bool IsMinimized { get; private set; }
        public bool IsSmartDualDisable { get; private set; }
        public bool IsSmartDualFailed { get; private set; }
        public bool EraseMemorySimChanged { get; private set; }

        /// <summary>
        /// The number shown by SuccessHandler when IsSmartDualFailed is set and the reported value
        /// is empty.
        /// </summary>
        public string SmartDualFailedNumber = "";
        
        public void CheckingHandler(object sender, DualSettingEventArgs e)
        {
            if (e.DualSetting != this.Setting || this.IsMinimized)
                return;
            App.Log(String.Format("CallForwardingControl[{0}]: Checking...", Name));
            // Disabling first means that any IsChecked change before the next SuccessHandler
            // raises no SettingChanged.
            EnableForwarding.IsEnabled = false;
            StatusInfoText.Text = AppResources.NwwpNetworkCheckingText;
            StatusInfoText.Visibility = System.Windows.Visibility.Visible;
            ForwardingChoice.Visibility = System.Windows.Visibility.Collapsed;
            PhoneNumber.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void SavingHandler(object sender, DualSettingEventArgs e)
        {
            if (e.DualSetting != this.Setting || this.IsMinimized)
                return;
            App.Log(String.Format("CallForwardingControl[{0}]: Saving...", Name));
            EnableForwarding.IsEnabled = false;
            StatusInfoText.Text = AppResources.NwwpNetworkSavingText;
            StatusInfoText.Visibility = System.Windows.Visibility.Visible;
            ForwardingChoice.Visibility = System.Windows.Visibility.Collapsed;
            PhoneNumber.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void ErrorHandler(object sender, DualSettingEventArgs e)
        {
            if (e.DualSetting != this.Setting || this.IsMinimized)
                return;
            if (!String.IsNullOrWhiteSpace(Name))
                App.AnalyticsUserLog(String.Format("{0}_NetworkError", Name));
            // IsEnabled must be set false before IsChecked. In the reverse order, the Unchecked
            // handler would report a request to turn forwarding off.
            EnableForwarding.IsEnabled = false;
            EnableForwarding.IsChecked = false;
            StatusInfoText.Text = AppResources.NwwpNetworkNetworkErrorText;
            StatusInfoText.Visibility = System.Windows.Visibility.Visible;
            ForwardingChoice.Visibility = System.Windows.Visibility.Collapsed;
            PhoneNumber.Visibility = System.Windows.Visibility.Collapsed;
        }

        public async void SuccessHandler(object sender, DualSettingEventArgs e)
        {
            if (e.DualSetting != this.Setting || this.IsMinimized)
                return;
            if (!String.IsNullOrWhiteSpace(Name))
                App.AnalyticsUserLog(String.Format("{0}_UpdatedSuccessfully", Name));

            bool enableCallForwarding = false;
            // Immediately set the enablefoward checkbox to the value we have just set
            EnableForwarding.IsEnabled = false;
            // The box is set from the reported value while disabled, so this echo is not sent back
            // as a new change.
            EnableForwarding.IsChecked = !string.IsNullOrWhiteSpace(e.DualSettingValue);

            // Show saved value in UI
            IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;
            // Creating the key here lets appSettings[Name] be read safely further down.
            if (!appSettings.Contains(Name))
            {
                appSettings[Name] = string.Empty;
            }

            // Resolve number to display in combobox
            if (!string.IsNullOrWhiteSpace(e.DualSettingValue))
            {
                ForwardingChoice.Items[0] = await ResolveNumber(string.Empty, e.DualSettingValue);
                enableCallForwarding = true;
            }
            else if (IsSmartDualFailed == true)
            {
                ForwardingChoice.Items[0] = await ResolveNumber(string.Empty, SmartDualFailedNumber);
            }
            else if (!string.IsNullOrWhiteSpace((ForwardingChoice.Items[0] as ForwardingOption).Number))
            {
                enableCallForwarding = true;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(appSettings[Name].ToString()) && !EraseMemorySimChanged)
                {
                    ForwardingChoice.Items[0] = await ResolveNumber(string.Empty, appSettings[Name].ToString());
                    enableCallForwarding = true;
                }
                else
                {
                    ForwardingChoice.Items[0] = new ForwardingOption();
                    enableCallForwarding = false;
                }
            }

            // For Phone Number preservation
            appSettings[Name] = (ForwardingChoice.Items[0] as ForwardingOption).Number;

            PhoneNumber.Text = (ForwardingChoice.Items[0] as ForwardingOption).Number;
            ForwardingChoice.SelectedIndex = 0;
            StatusInfoText.Text = string.Empty;
            StatusInfoText.Visibility = System.Windows.Visibility.Collapsed;
            ForwardingChoice.Visibility = System.Windows.Visibility.Visible;
            PhoneNumber.Visibility = System.Windows.Visibility.Collapsed;

            // Indicate in the UI, if forwarding is disabled or number 
            if (!IsSmartDualDisable)
            {
                // The checkbox stays enabled only when a number is known. Once enabled, any change
                // the user makes to it is reported.
                if (enableCallForwarding)
                {
                    EnableForwarding.IsEnabled = true;
                    EnableForwarding.Foreground = Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush;
                }
                else
                {
                    EnableForwarding.IsEnabled = false;
                    EnableForwarding.Foreground = new SolidColorBrush(Colors.Gray);
                }

                ForwardingChoice.IsEnabled = true;
                ForwardingChoice.BorderBrush = Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush;
                ForwardingChoice.Foreground = Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush;
            }
            else
            {
                EnableForwarding.IsEnabled = false;
                ForwardingChoice.IsEnabled = false;

                EnableForwarding.Foreground = new SolidColorBrush(Colors.Gray);
                ForwardingChoice.BorderBrush = new SolidColorBrush(Colors.Gray);
                ForwardingChoice.Foreground = new SolidColorBrush(Colors.Gray);
            }

            // Applied last, so the red failure colours take the place of whatever colours were set
            // above.
            if (IsSmartDualFailed)
            {
                EnableForwarding.Foreground = new SolidColorBrush(Colors.Red);
                ForwardingChoice.BorderBrush = new SolidColorBrush(Colors.Red);
            }
        }

        public void Minimize(bool state)
        {
            // While minimized, all four status handlers ignore events.
            IsMinimized = state;
            if (state)
            {
                // The box is disabled before it is unchecked, so minimizing does not ask for
                // forwarding to be turned off.
                EnableForwarding.IsEnabled = false;
                EnableForwarding.IsChecked = false;
                ForwardingChoice.Visibility = System.Windows.Visibility.Collapsed;
                PhoneNumber.Visibility = System.Windows.Visibility.Collapsed;
                StatusInfoText.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                // On restore, "checking" stays on screen until the next Success or Error handler
                // redraws the control.
                EnableForwarding.IsEnabled = false;
                StatusInfoText.Text = AppResources.NwwpNetworkCheckingText;
                StatusInfoText.Visibility = System.Windows.Visibility.Visible;
                ForwardingChoice.Visibility = System.Windows.Visibility.Collapsed;
                PhoneNumber.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void SmartDualDisable(bool state)
        {
            // Read only by SuccessHandler, so the change appears on its next run.
            IsSmartDualDisable = state;
        }

        public void SmartDualFailed(bool state)
        {
            IsSmartDualFailed = state;
        }

        public void EraseMemory(bool state)
        {
            EraseMemorySimChanged = state;
        }

        private void ForwardingChoice_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scroll picker into view when SizeMode has changed
            if ((sender as ListPicker).ListPickerMode != ListPickerMode.Normal)
                if (EnsureVisibility != null)
                    EnsureVisibility(this, EventArgs.Empty);
        }

        private void pinToStart_Click(object sender, EventArgs e)
        {
            // Initialize the data for the new Tile.
            FlipTileData TileData = new FlipTileData();

            // Specify the Tile properties, which identify the tile in the app. The
            // Title property is specific to the FlipTileData class. The remaining properties
            // are defined in the base ShellTileData class.
            TileData.Title = AppResources.AppTileSmartDualSIM;

            // Tile properties specific to the FlipTileData template.
            TileData.BackTitle = AppResources.AppTileSmartDualSIM;
            // The back of the tile shows the view model's SmartForwardList entry at
            // SmartForwardListIndex.
            TileData.BackContent = App.gViewModel.CallSettingsPageData.SmartForwardList[App.gViewModel.CallSettingsPageData.SmartForwardListIndex];
            TileData.BackgroundImage = new Uri("Images/Icons/DualSIM_UI_Medium_336.png", UriKind.RelativeOrAbsolute);
            TileData.SmallBackgroundImage = new Uri("Images/Icons/DualSIM_UI_Small_159.png", UriKind.RelativeOrAbsolute);

            // Tiles are recognised by the "SmartDualSIMSettings" text in their navigation URI, the
            // same test IsTileCreated uses.
            ShellTile pinnedTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("SmartDualSIMSettings"));

            // If the tile already exists,
            if (pinnedTile != null)
            {
                if (pinnedTile.NavigationUri.ToString().Contains("SmartDualSIMSettings"))
                {
                    // An existing tile is deleted and created again, so it picks up the new tile
                    // data.
                    pinnedTile.Delete();
                    ShellTile.Create(new Uri("/View/DualCallSettingsPage.xaml?id=SmartDualSIMSettings", UriKind.Relative), TileData, false);
                }
            }
            // Otherwise, create it.
            else
            {
                ShellTile.Create(new Uri("/View/DualCallSettingsPage.xaml?id=SmartDualSIMSettings", UriKind.Relative), TileData, false);
            }
        }

        /// <summary>
        /// True when any active tile's navigation URI contains "SmartDualSIMSettings". It decides
        /// whether the restored pin button starts enabled.
        /// </summary>
        private bool IsTileCreated()
        {
            bool res = false;
            foreach (var a in ShellTile.ActiveTiles)
            {
                string nav = a.NavigationUri.ToString();
                if (nav.Contains("SmartDualSIMSettings"))
                {
                    res = true;
                    break;
                }
            }
            return res;
        }


        private void SetAppBarIcons(bool startSave)
        {
            // true swaps the first button for confirm and cancel buttons, which get no click
            // handlers here because GetEnteredNumber attaches them. false removes the first two
            // buttons and adds a new pin button wired to pinToStart_Click.
            if (startSave)
            {
                // App Bar Setup Icon (Show Done and Cancel Icon)
                ApplicationBarIconButton pinToStart = (ApplicationBarIconButton)AppBar.Buttons[0];
                AppBar.Buttons.Remove(pinToStart);
                ApplicationBarIconButton ConfirmOption = new ApplicationBarIconButton(new Uri("/Images/Icons/appbar.done.png", UriKind.Relative));
                ConfirmOption.Text = AppResources.NwwpNetworkCallsForwardCallsAppBarConfirmIcon;
                AppBar.Buttons.Add(ConfirmOption);
                ApplicationBarIconButton CancelOption = new ApplicationBarIconButton(new Uri("/Images/Icons/appbar.cancel.png", UriKind.Relative));
                CancelOption.Text = AppResources.NwwpNetworkCallsForwardCallsAppBarCancelIcon;
                AppBar.Buttons.Add(CancelOption);
            }
            else
            {
                ApplicationBarIconButton ExistOption = (ApplicationBarIconButton)AppBar.Buttons[0];
                ApplicationBarIconButton ExistOption2 = (ApplicationBarIconButton)AppBar.Buttons[1];
                AppBar.Buttons.Remove(ExistOption);
                AppBar.Buttons.Remove(ExistOption2);
                ApplicationBarIconButton pinToStart = new ApplicationBarIconButton(new Uri("/Images/Icons/appbar.pinto.start.png", UriKind.Relative));
                pinToStart.Click += new System.EventHandler(pinToStart_Click);
                // The pin button is enabled only when no matching tile exists yet.
                pinToStart.IsEnabled = !IsTileCreated();
                pinToStart.Text = AppResources.NwwpNetworkPinToStartText;
                AppBar.Buttons.Add(pinToStart);
            }
        }
    }
}
