/*
 * A Windows Phone page where the user picks a phone number for each of two SIM cards, either from
 * contacts or typed in, and stores it against that card's ICCID through the shared view model. The
 * constructor snapshots both numbers and the text of each picker's no-selection entry so the
 * cancel handler can restore them. Each picker's SelectionChanged handler branches on the chosen
 * index. The contacts branch runs SelectContact, CleanupNumber, ResolveNumber and
 * SaveAddedPhoneNumber in turn. The keypad branch shows a text box and awaits GetEnteredNumber1 or
 * GetEnteredNumber2, whose task completes from app bar presses or focus loss. Both branches finish
 * by resetting the picker to the no-selection entry, whose text they have just rewritten.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Windows.System;
using NetworkSetting.Resources;
using System.Threading.Tasks;
using Microsoft.Phone.Info;

namespace NetworkSetting
{
    public partial class PhoneNumberPage : PhoneApplicationPage
    {
        /// <summary>
        /// Snapshots taken in the constructor and written back by CancelButton_Click. The two
        /// Number fields hold the per-card numbers, and the two SelectionItem fields hold the text
        /// each picker showed at its no-selection entry.
        /// </summary>
        private string originalPhoneNumber1 = "";
        private string originalPhoneNumber2 = "";
        private string originalSelectionItem1 = "";
        private string originalSelectionItem2 = "";

        /// <summary>
        /// Wires layout and app bar, then records the starting state. It must run before any
        /// selection handler mutates the view model.
        /// </summary>
        public PhoneNumberPage()
        {
            InitializeComponent();

            var app = Application.Current as App;
            // On Full HD screens the content panel is shifted down before anything else is laid
            // out.
            if (app.IsResolutionFullHD)
            {
                ResizeFonts();
            }

            // set RightToLeft UI
            LayoutRoot.FlowDirection = App.IsRightToLeft() ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;

            // Bindings read the same global CallSettingsPageData object that the handlers below
            // write into, so changes made there show up without explicit refreshes.
            DataContext = App.gViewModel;

            App.Log("PhoneNumberPage: Initialize Panels and AppBar");
            BuildLocalizedApplicationBar();

            // The snapshot copies the current strings, so later assignments to
            // Uicc1Number/Uicc2Number do not change these fields.
            originalPhoneNumber1 = App.gViewModel.CallSettingsPageData.Uicc1Number;
            originalPhoneNumber2 = App.gViewModel.CallSettingsPageData.Uicc2Number;
            // The entry at INDEX_NO_SELECTION doubles as the label showing the current choice; the
            // handlers overwrite its text, so its original text is kept here.
            originalSelectionItem1 = App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION];
            originalSelectionItem2 = App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION];
        }

        /// <summary>
        /// Only moves the content panel's top margin down by 9 units; no font size is changed here.
        /// </summary>
        private void ResizeFonts()
        {
            Thickness pMargin = this.ContentPanel.Margin;
            pMargin.Top += 9;
            this.ContentPanel.Margin = pMargin;
        }

        /// <summary>
        /// Button index 0 gets the confirm text and index 1 the cancel text. GetEnteredNumber1/2
        /// attach accept to index 0 and reject to index 1, so these positions must stay matched to
        /// their meaning.
        /// </summary>
        private void BuildLocalizedApplicationBar()
        {
            App.Log("PhoneNumberPage/BuildLocalizedApplicationBar");
            ApplicationBarIconButton appBarConfirmButton = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            if (appBarConfirmButton != null)
            {
                appBarConfirmButton.Text = AppResources.NwwpNetworkCallsForwardCallsAppBarConfirmIcon;
            }

            ApplicationBarIconButton appBarCancelButton = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
            if (appBarCancelButton != null)
            {
                appBarCancelButton.Text = AppResources.NwwpNetworkCallsForwardCallsAppBarCancelIcon;
            }
        }

        /// <summary>
        /// Sets the current screen name and, only on back navigation, refreshes the display names
        /// of inserted cards; it then optionally clears the back stack.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            App.Log("PhoneNumberPage/OnNavigatedTo: base.OnNavigatedTo");
            base.OnNavigatedTo(e);
            App.CurrentScreen = "PhoneNumberPage";

            if (e.NavigationMode == NavigationMode.Back)
            {
                if (App.gViewModel.CallSettingsPageData.Uicc1Inserted)
                {
                    // For an inserted card the friendly name is re-read by ICCID. If it comes back
                    // empty and SPN1 is non-empty, SPN1 is used instead. For example, "" with SPN
                    // "X" gives "X", and both empty leaves the name empty. The result is copied to
                    // Uicc1SubString.
                    App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID1, 1);
                    if (string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc1FriendlyName) &&
                        false == string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN1))
                    {
                        App.gViewModel.CallSettingsPageData.Uicc1FriendlyName = App.gViewModel.CallSettingsPageData.SPN1;
                    }
                    App.gViewModel.CallSettingsPageData.Uicc1SubString = App.gViewModel.CallSettingsPageData.Uicc1FriendlyName;
                }
                
                if (App.gViewModel.CallSettingsPageData.Uicc2Inserted)
                {
                    // Same refresh and SPN fallback for the second card, keyed by ICCID2 and slot
                    // 2.
                    App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.uiccInfoPrt.RefreshFriendlyName(App.gViewModel.CallSettingsPageData.ICCID2, 2);
                    if (string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.Uicc2FriendlyName) &&
                        false == string.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.SPN2))
                    {
                        App.gViewModel.CallSettingsPageData.Uicc2FriendlyName = App.gViewModel.CallSettingsPageData.SPN2;
                    }
                    App.gViewModel.CallSettingsPageData.Uicc2SubString = App.gViewModel.CallSettingsPageData.Uicc2FriendlyName;
                }
            }

            // With purgeBackStack=true every back entry is removed. The count is read first
            // because each RemoveBackEntry call shrinks the stack. Afterwards CanGoBack is false,
            // so SubmitButton_Click and CancelButton_Click do not navigate while that holds.
            if (NavigationContext.QueryString.ContainsKey("purgeBackStack")
                && NavigationContext.QueryString["purgeBackStack"] == "true")
            {
                App.Log("PhoneNumberPage/OnNavigatedTo: PurgeBackStack");
                var entries = NavigationService.BackStack.Count();
                for (var i = 0; i < entries; i++)
                {
                    NavigationService.RemoveBackEntry();
                }
            }
        }

        /// <summary>
        /// Adds only a log line before the base call; nothing is saved or undone on leaving.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            App.Log("PhoneNumberPage/OnNavigatedFrom");
            base.OnNavigatingFrom(e);
        }

        /// <summary>
        /// Handles the first card's picker. Resetting SelectedIndex to INDEX_NO_SELECTION raises
        /// this event again, but that index matches neither branch, so the re-entry does nothing.
        /// </summary>
        async private void PhoneNbr1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events that only remove a selection carry no added items and are ignored.
            if (e.AddedItems.Count > 0)
            {
                if (((ListPicker)sender).SelectedIndex == NetworkSettingConstants.INDEX_CONTACTS)
                {
                    // CleanupNumber takes the contact's number by ref and returns the cleaned
                    // string. An empty or whitespace result skips every update, and only the
                    // picker reset below runs.
                    var selectedNumber = await App.gViewModel.SelectContact();
                    // Set the selected number to text box
                    var str2Clean = App.gViewModel.CleanupNumber(ref selectedNumber);
                    if (!string.IsNullOrWhiteSpace(str2Clean))
                    {
                        // The resolved info carries both Number and Name. Name is what ends up
                        // shown in the picker.
                        var selectedInfo = await App.gViewModel.ResolveNumber(string.Empty, str2Clean);
                        // The number is saved against ICCID1 only when the resolved Number is
                        // non-empty. An empty Number skips saving but still reaches the
                        // assignments after this block.
                        if (selectedInfo.Number.Length > 0)
                        {
                            bool bSaveSuccess = App.gViewModel.SaveAddedPhoneNumber(
                                App.gViewModel.CallSettingsPageData.ICCID1, selectedInfo.Number);

                            // On success the entry briefly holds the number, then the lines after
                            // this block replace it with the resolved name. For example, Number
                            // "123" and Name "Ann" leave Uicc1Number "123" with "Ann" shown.
                            if (bSaveSuccess)
                            {
                                // Update the selection item
                                App.gViewModel.CallSettingsPageData.Uicc1Number = selectedInfo.Number;
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] =
                                    App.gViewModel.CallSettingsPageData.Uicc1Number;
                            }
                            else
                            {
                                ((ListPicker)sender).SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                                // A failed save resets the picker and returns before the
                                // assignments below, so Uicc1Number and the shown entry keep their
                                // previous values.
                                return;
                            }
                        }
                        // This runs after a successful save and also when the resolved Number was
                        // empty. In the empty case Uicc1Number becomes empty without a save.
                        App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] =
                            selectedInfo.Name;
                        App.gViewModel.CallSettingsPageData.Uicc1Number = selectedInfo.Number;
                    }
                    ((ListPicker)sender).SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                }
                else if (((ListPicker)sender).SelectedIndex == NetworkSettingConstants.INDEX_KEYPAD)
                {
                    // Show and focus the text box
                    PhoneNumber1Selection.Visibility = Visibility.Collapsed;
                    // The text box replaces the picker, and the app bar is made visible so its
                    // confirm and cancel buttons can complete GetEnteredNumber1.
                    PhoneNumber1.Visibility = Visibility.Visible;
                    this.ApplicationBar.IsVisible = true;

                    // Set the number
                    string str = await GetEnteredNumber1();
                    // The awaited text is cleaned and stored, then saved against ICCID1 before the
                    // length check. An empty number is therefore also passed to
                    // SaveAddedPhoneNumber.
                    App.gViewModel.CallSettingsPageData.Uicc1Number = App.gViewModel.CleanupNumber(ref str);
                    bool bSaveSuccess = App.gViewModel.SaveAddedPhoneNumber(
                        App.gViewModel.CallSettingsPageData.ICCID1, App.gViewModel.CallSettingsPageData.Uicc1Number);

                    // An empty result shows the localized select prompt whatever the save
                    // returned.
                    if (App.gViewModel.CallSettingsPageData.Uicc1Number.Length > 0)
                    {
                        // On a failed save only the picker is reset. The shown entry keeps its old
                        // text, while Uicc1Number already holds the new cleaned value.
                        if (!bSaveSuccess)
                        {
                            ((ListPicker)sender).SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                        }
                        else
                        {
                            // Looks up a contact name for the typed number, showing the name if
                            // one is found and the raw number otherwise.
                            var selectedNumber =
                                await App.gViewModel.ResolveNumber(string.Empty, App.gViewModel.CallSettingsPageData.Uicc1Number);

                            // Update the selection item
                            if (selectedNumber.Name.Length > 0)
                            {
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] =
                                    selectedNumber.Name;
                            }
                            else
                            {
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] =
                                    App.gViewModel.CallSettingsPageData.Uicc1Number;
                            }
                        }
                    }
                    else
                    {
                        App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] =
                                AppResources.NwwpNetworkSelectText;
                    }

                    // Hide and lose focus on the text box
                    this.ApplicationBar.IsVisible = false;

                    // The editing controls are restored to their original state whichever way the
                    // entry ended: accept, cancel or focus loss.
                    PhoneNumber1.Visibility = Visibility.Collapsed;
                    PhoneNumber1Selection.Visibility = Visibility.Visible;

                    ((ListPicker)sender).SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                }
            }
        }

        /// <summary>
        /// Turns the first text box into an awaitable prompt. Accept (button 0) yields the current
        /// text. Reject (button 1) or losing focus puts back the text present at the start and
        /// yields that. The caret is placed at the end of the existing text before focusing.
        /// </summary>
        private Task<string> GetEnteredNumber1()
        {
            var tcs = new TaskCompletionSource<string>();

            //
            // On the accept button press, set the result to the text in PhoneNumber1.
            // If the textbox loses focus or the cancel button is pressed, set the result to the
            // PhoneNumber1 text from where the task was started.
            //
            string originalNumber = this.PhoneNumber1.Text;
            this.PhoneNumber1.SelectionStart = this.PhoneNumber1.Text.Length;
            this.PhoneNumber1.SelectionLength = 0;
            this.PhoneNumber1.Focus();
            EventHandler accept =
                (o, e) =>
                {
                    // SetResult may be called only once. This IsCompleted check lets the first of
                    // the three events win and makes the others no-ops.
                    if (!tcs.Task.IsCompleted)
                        tcs.SetResult(this.PhoneNumber1.Text);
                };

            EventHandler reject =
                (o, e) =>
                {
                    if (!tcs.Task.IsCompleted)
                    {
                        this.PhoneNumber1.Text = originalNumber;
                        tcs.SetResult(originalNumber);
                    }
                };

            RoutedEventHandler cancel =
                (o, e) =>
                {
                    if (!tcs.Task.IsCompleted)
                    {
                        this.PhoneNumber1.Text = originalNumber;
                        tcs.SetResult(originalNumber);
                    }
                };

            this.PhoneNumber1.LostFocus += cancel;
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Click += accept;
            (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).Click += reject;

            // Once the task completes, the three handlers are removed so they do not pile up
            // across keypad sessions. The removal is posted through the Dispatcher so it runs on
            // the UI thread, and it may run after the awaiting handler has already resumed.
            tcs.Task.ContinueWith(t =>
            {
                this.Dispatcher.BeginInvoke(
                    () =>
                    {
                        this.PhoneNumber1.LostFocus -= cancel;
                        // The app bar is checked before each removal because the page's app bar
                        // may be gone by the time this queued work runs.
                        if (this.ApplicationBar != null
                            && this.ApplicationBar.Buttons.Count > 0)
                        {
                            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Click -= accept;
                        }
                        if (this.ApplicationBar != null
                            && this.ApplicationBar.Buttons.Count > 0)
                        {
                            (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).Click -= reject;
                        }
                    });
            });
            return tcs.Task;
        }

        /// <summary>
        /// Same flow as PhoneNbr1_SelectionChanged for the second card, using ICCID2, Uicc2Number,
        /// PhoneNbrSelectList2 and the PhoneNumber2 controls.
        /// </summary>
        async private void PhoneNbr2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (((ListPicker)sender).SelectedIndex == NetworkSettingConstants.INDEX_CONTACTS)
                {
                    var selectedNumber = await App.gViewModel.SelectContact();
                    // Set the selected number to text box
                    var str2Clean = App.gViewModel.CleanupNumber(ref selectedNumber);
                    if (!string.IsNullOrWhiteSpace(str2Clean))
                    {
                        var selectedInfo = await App.gViewModel.ResolveNumber(string.Empty, str2Clean);
                        // As for the first card: the save runs only for a non-empty resolved
                        // Number, and a failed save returns with the stored values unchanged.
                        if (selectedInfo.Number.Length > 0)
                        {
                            bool bSaveSuccess = App.gViewModel.SaveAddedPhoneNumber(
                                App.gViewModel.CallSettingsPageData.ICCID2, selectedInfo.Number);

                            if (bSaveSuccess)
                            {
                                // Update the selection item
                                App.gViewModel.CallSettingsPageData.Uicc2Number = selectedInfo.Number;
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] =
                                    App.gViewModel.CallSettingsPageData.Uicc2Number;
                            }
                            else
                            {
                                ((ListPicker)sender).SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                                return;
                            }
                        }
                        // Runs after a successful save or an empty resolved Number, leaving the
                        // resolved name shown and Uicc2Number set to the resolved number.
                        App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] =
                            selectedInfo.Name;
                        App.gViewModel.CallSettingsPageData.Uicc2Number = selectedInfo.Number;
                    }
                    ((ListPicker)sender).SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                }
                else if (((ListPicker)sender).SelectedIndex == NetworkSettingConstants.INDEX_KEYPAD)
                {
                    // Show and focus the text box
                    PhoneNumber2Selection.Visibility = Visibility.Collapsed;
                    PhoneNumber2.Visibility = Visibility.Visible;
                    this.ApplicationBar.IsVisible = true;

                    // Set the number
                    string str = await GetEnteredNumber2();
                    // Stores and saves the cleaned typed number before checking its length, as the
                    // first card's branch does.
                    App.gViewModel.CallSettingsPageData.Uicc2Number = App.gViewModel.CleanupNumber(ref str);
                    bool bSaveSuccess = App.gViewModel.SaveAddedPhoneNumber(
                        App.gViewModel.CallSettingsPageData.ICCID2, App.gViewModel.CallSettingsPageData.Uicc2Number);

                    if (App.gViewModel.CallSettingsPageData.Uicc2Number.Length > 0)
                    {
                        if (!bSaveSuccess)
                        {
                            ((ListPicker)sender).SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                        }
                        else
                        {
                            // Looks up a contact name for the typed number, showing the name if
                            // found and the raw number otherwise.
                            var selectedNumber =
                                await App.gViewModel.ResolveNumber(string.Empty, App.gViewModel.CallSettingsPageData.Uicc2Number);

                            // Update the selection item
                            if (selectedNumber.Name.Length > 0)
                            {
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] =
                                    selectedNumber.Name;
                            }
                            else
                            {
                                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] =
                                    App.gViewModel.CallSettingsPageData.Uicc2Number;
                            }
                        }
                    }
                    else
                    {
                        App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] =
                                AppResources.NwwpNetworkSelectText;
                    }

                    // Hide and lose focus on the text box
                    this.ApplicationBar.IsVisible = false;

                    PhoneNumber2.Visibility = Visibility.Collapsed;
                    PhoneNumber2Selection.Visibility = Visibility.Visible;

                    ((ListPicker)sender).SelectedIndex = NetworkSettingConstants.INDEX_NO_SELECTION;
                }
            }
        }

        /// <summary>
        /// Same awaitable prompt as GetEnteredNumber1, bound to the PhoneNumber2 text box and the
        /// same two app bar buttons.
        /// </summary>
        private Task<string> GetEnteredNumber2()
        {
            var tcs = new TaskCompletionSource<string>();

            //
            // On the accept button press, set the result to the text in PhoneNumber2.
            // If the textbox loses focus or the cancel button is pressed, set the result to the
            // PhoneNumber2 text from where the task was started.
            //
            string originalNumber = this.PhoneNumber2.Text;
            this.PhoneNumber2.SelectionStart = this.PhoneNumber2.Text.Length;
            this.PhoneNumber2.SelectionLength = 0;
            this.PhoneNumber2.Focus();
            EventHandler accept =
                (o, e) =>
                {
                    // The first of accept, reject or focus loss completes the task; later events
                    // are ignored.
                    if (!tcs.Task.IsCompleted)
                        tcs.SetResult(this.PhoneNumber2.Text);
                };

            EventHandler reject =
                (o, e) =>
                {
                    if (!tcs.Task.IsCompleted)
                    {
                        this.PhoneNumber2.Text = originalNumber;
                        tcs.SetResult(originalNumber);
                    }
                };

            RoutedEventHandler cancel =
                (o, e) =>
                {
                    if (!tcs.Task.IsCompleted)
                    {
                        this.PhoneNumber2.Text = originalNumber;
                        tcs.SetResult(originalNumber);
                    }
                };

            this.PhoneNumber2.LostFocus += cancel;
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Click += accept;
            (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).Click += reject;

            // Detaches the three handlers on the UI thread after completion so that a later
            // session on either text box starts with a clean set.
            tcs.Task.ContinueWith(t =>
            {
                this.Dispatcher.BeginInvoke(
                    () =>
                    {
                        this.PhoneNumber2.LostFocus -= cancel;
                        if (this.ApplicationBar != null
                            && this.ApplicationBar.Buttons.Count > 0)
                        {
                            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Click -= accept;
                        }
                        if (this.ApplicationBar != null
                            && this.ApplicationBar.Buttons.Count > 0)
                        {
                            (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).Click -= reject;
                        }
                    });
            });
            return tcs.Task;
        }

        /// <summary>
        /// Numbers are already saved by the selection handlers, so confirming only navigates back
        /// and keeps them.
        /// </summary>
        private void SubmitButton_Click(object sender, System.EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Restores both snapshots only when back navigation is possible. Each number is saved
        /// again against its ICCID, the save result is ignored, and the picker entry text is put
        /// back before leaving.
        /// </summary>
        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                App.gViewModel.CallSettingsPageData.Uicc1Number = originalPhoneNumber1;
                App.gViewModel.SaveAddedPhoneNumber(
                    App.gViewModel.CallSettingsPageData.ICCID1, App.gViewModel.CallSettingsPageData.Uicc1Number);
                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList1[NetworkSettingConstants.INDEX_NO_SELECTION] = originalSelectionItem1;

                App.gViewModel.CallSettingsPageData.Uicc2Number = originalPhoneNumber2;
                App.gViewModel.SaveAddedPhoneNumber(
                    App.gViewModel.CallSettingsPageData.ICCID2, App.gViewModel.CallSettingsPageData.Uicc2Number);
                App.gViewModel.CallSettingsPageData.PhoneNbrSelectList2[NetworkSettingConstants.INDEX_NO_SELECTION] = originalSelectionItem2;

                // Navigation happens after the restore so the previous page reads the reverted
                // values.
                NavigationService.GoBack();
            }
        }

    } // class
}
