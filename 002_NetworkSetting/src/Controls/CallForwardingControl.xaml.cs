/*
 * Shows and edits one call-forwarding setting: a checkbox turns forwarding on or off, and a list
 * picker holds the current target in slot 0 plus two fixed entries for picking a contact or typing
 * a number. User actions raise SettingChanged with the control's Setting and a cleaned number, or
 * an empty string to turn forwarding off. The owner then drives the view through CheckingHandler,
 * SavingHandler, ErrorHandler and SuccessHandler, which act only when the event's Setting matches
 * and the control is not minimized. The contact chooser, the typed-number editor and the contacts
 * search are each wrapped in a TaskCompletionSource so the selection handler can await them. Each
 * wrapper removes its event handlers once its task completes, and SuccessHandler keeps the last
 * shown number in isolated storage under the control's Name.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.UserData;
using System.IO.IsolatedStorage;

namespace NetworkSetting
{
    public partial class CallForwardingControl : UserControl
    {
        /// <summary>
        /// Maps a contact phone number kind to its localized label; any other kind gives an empty
        /// string, which ResolveNumber reads as "no labelled match found".
        /// </summary>
        public static string NumberKindLabel(PhoneNumberKind kind)
        {
            switch (kind)
            {
                case PhoneNumberKind.Mobile:
                    return NetworkSetting.Resources.AppResources.NwwpNetworkForwardCallTypeMobileText;

                case PhoneNumberKind.Home:
                    return NetworkSetting.Resources.AppResources.NwwpNetworkForwardCallTypeHomeText;

                case PhoneNumberKind.Work:
                    return NetworkSetting.Resources.AppResources.NwwpNetworkForwardCallTypeWorkText;

                case PhoneNumberKind.Company:
                    return NetworkSetting.Resources.AppResources.NwwpNetworkForwardCallTypeCompanyText;

                case PhoneNumberKind.Pager:
                    return NetworkSetting.Resources.AppResources.NwwpNetworkForwardCallTypePagerText;

                default:
                    return String.Empty;
            }

        }

        /// <summary>
        /// Keeps digits, and a plus sign only while nothing has been kept yet, so "+1 (555)
        /// 010-2030" becomes "+15550102030" and "1+2" becomes "12". A null argument throws, because
        /// Length is read without a check.
        /// </summary>
        public static string CleanupNumber(string number)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < number.Length; ++i)
            {
                if (Char.IsDigit(number[i]) || number[i] == '+' && sb.Length == 0)
                {
                    sb.Append(number[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Two blank numbers count as the same, and exactly one blank number never matches.
        /// </summary>
        public static bool IsSameNumber(string number1, string number2)
        {
            if (String.IsNullOrWhiteSpace(number1) && String.IsNullOrWhiteSpace(number2))
            {
                return true;
            }
            if (String.IsNullOrWhiteSpace(number1) || String.IsNullOrWhiteSpace(number2))
            {
                return false;
            }
            string n1 = CleanupNumber(number1);
            string n2 = CleanupNumber(number2);
            // When both or neither number carries a leading plus, only an exact match of the
            // cleaned digits counts.
            if (n1.StartsWith("+") && n2.StartsWith("+") || !n1.StartsWith("+") && !n2.StartsWith("+"))
            {
                return n1.Equals(n2);
            }
            // Otherwise only trailing digits are compared, one fewer than the shorter length:
            // "+445550102" (10 chars) against "05550102" (8 chars) gives n = 7, and both suffixes
            // are "5550102", so they match.
            int n = Math.Min(n1.Length, n2.Length) - 1;
            n1 = n1.Substring(n1.Length - n);
            n2 = n2.Substring(n2.Length - n);
            return n1.Equals(n2);
        }

        /// <summary>
        /// GetEnteredNumber treats button 0 as accept and button 1 as reject and casts both to icon
        /// buttons, so a bar set here needs at least two icon buttons.
        /// </summary>
        public Microsoft.Phone.Shell.IApplicationBar AppBar { get; set; }

        /// <summary>
        /// Carries this control's Setting and either a number to forward to or an empty string for
        /// forwarding off.
        /// </summary>
        public event SettingEventHandler SettingChanged;
        public event EventHandler EnsureVisibility;

        public SettingKind Setting { get; set; }
        /// <summary>
        /// Set only by Minimize; while true, all four status handlers ignore their events.
        /// </summary>
        public bool IsMinimized { get; private set; }

        /// <summary>
        /// Slot 0 starts as an empty option and later holds the resolved target; slots 1 and 2 are
        /// the shared action entries that the selection handler compares by reference.
        /// </summary>
        public CallForwardingControl()
        {
            InitializeComponent();
            ForwardingChoice.Items.Clear();
            ForwardingChoice.Items.Add(new ForwardingOption());
            ForwardingChoice.Items.Add(ForwardingOption.SelectContact);
            ForwardingChoice.Items.Add(ForwardingOption.EnterNumber);
            PhoneNumber.Text = String.Empty;

            EnableForwarding.Checked += new RoutedEventHandler(EnableForwarding_Checked);
            EnableForwarding.Unchecked += new RoutedEventHandler(EnableForwarding_Unchecked);
        }

        /// <summary>
        /// Slot 0 changes only through this handler and SuccessHandler; after either action the
        /// selection is put back on slot 0, so an action entry never stays selected.
        /// </summary>
        private async void ForwardingChoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ForwardingOption selectedItem = ForwardingChoice.SelectedItem as ForwardingOption;
            if (selectedItem == ForwardingOption.SelectContact)
            {
                if (!String.IsNullOrWhiteSpace(Name))
                {
                    App.AnalyticsUserLog(String.Format("{0}_SelectContact", Name));
                }
                // The chooser yields an empty string on cancel, which leaves slot 0 as it was.
                string number = await SelectContact();
                number = CleanupNumber(number);
                if (!String.IsNullOrWhiteSpace(number))
                {
                    ForwardingChoice.Items[0] = await ResolveNumber(String.Empty, number);
                    ForwardingChoice.SelectedIndex = 0;
                    // With forwarding unchecked, the new number is only shown;
                    // EnableForwarding_Checked sends it from slot 0 later.
                    if ((EnableForwarding.IsChecked == true) && SettingChanged != null)
                    {
                        SettingChanged(this, new SettingEventArgs(Setting, number));
                    }
                    // The box becomes usable once slot 0 holds a number, since turning it on with
                    // no number would have nothing to send.
                    EnableForwarding.IsEnabled = true;
                }
                else
                {
                    ForwardingChoice.SelectedIndex = 0;
                }
            }
            else if (selectedItem == ForwardingOption.EnterNumber)
            {
                if (!String.IsNullOrWhiteSpace(Name))
                {
                    App.AnalyticsUserLog(String.Format("{0}_EnterNumber", Name));
                }
                // The picker and the text box swap places, and the app bar provides the accept and
                // reject buttons while typing.
                ForwardingChoice.Visibility = Visibility.Collapsed;
                PhoneNumber.Visibility = Visibility.Visible;
                if (AppBar != null)
                {
                    AppBar.IsVisible = true;
                }
                // Resolves on accept with the typed text; reject or loss of focus gives back the
                // text the box held before.
                string number = await GetEnteredNumber(PhoneNumber.Text);
                number = CleanupNumber(number);
                if (AppBar != null)
                {
                    AppBar.IsVisible = false;
                }
                PhoneNumber.Visibility = Visibility.Collapsed;
                ForwardingChoice.Visibility = Visibility.Visible;
                if (!String.IsNullOrWhiteSpace(number))
                {
                    // Unlike the contact path, the box is enabled before the number is resolved.
                    EnableForwarding.IsEnabled = true;
                    ForwardingChoice.Items[0] = await ResolveNumber(String.Empty, number);
                    ForwardingChoice.SelectedIndex = 0;
                    if ((EnableForwarding.IsChecked == true) && SettingChanged != null)
                    {
                        SettingChanged(this, new SettingEventArgs(Setting, number));
                    }
                }
                else
                {
                    ForwardingChoice.SelectedIndex = 0;
                }
            }
            else
            {
                if (!String.IsNullOrWhiteSpace(Name))
                {
                    App.AnalyticsUserLog(String.Format("{0}_DefaultForwardingOption", Name));
                }
            }
        }

        /// <summary>
        /// Resolves to the chosen number when the chooser returns OK, and to an empty string for
        /// any other result.
        /// </summary>
        private Task<string> SelectContact()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
            PhoneNumberChooserTask chooser = new PhoneNumberChooserTask();
            EventHandler<PhoneNumberResult> captureResults = (o, e) =>
            {
                // The guard keeps SetResult from being called twice, which would throw.
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult((e.TaskResult == TaskResult.OK) ? e.PhoneNumber : String.Empty);
                }
            };
            chooser.Completed += captureResults;
            tcs.Task.ContinueWith(t =>
            {
                chooser.Completed -= captureResults;
            });
            // The chooser is shown through the Dispatcher after the Completed handler is attached,
            // so its result cannot be missed.
            this.Dispatcher.BeginInvoke(() =>
            {
                chooser.Show();
            });
            return tcs.Task;
        }

        /// <summary>
        /// The value put back on reject or cancel is the box's text at the start, not the argument.
        /// </summary>
        private Task<string> GetEnteredNumber(string initialNumber)
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
            string originalNumber = PhoneNumber.Text;
            // The caret goes to the end of the existing text so typing extends it.
            PhoneNumber.SelectionStart = PhoneNumber.Text.Length;
            PhoneNumber.SelectionLength = 0;
            PhoneNumber.Focus();
            EventHandler accept = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(PhoneNumber.Text);
                }
            };
            EventHandler reject = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    PhoneNumber.Text = originalNumber;
                    tcs.SetResult(originalNumber);
                }
            };
            RoutedEventHandler cancel = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    PhoneNumber.Text = originalNumber;
                    tcs.SetResult(originalNumber);
                }
            };
            // Leaving the box, for example by tapping elsewhere, counts as cancel.
            PhoneNumber.LostFocus += cancel;
            if (AppBar != null)
            {
                (AppBar.Buttons[0] as Microsoft.Phone.Shell.ApplicationBarIconButton).Click += accept;
            }
            if (AppBar != null)
            {
                (AppBar.Buttons[1] as Microsoft.Phone.Shell.ApplicationBarIconButton).Click += reject;
            }
            // All three handlers come off once any one completes the task; the LostFocus removal
            // is posted to the control's Dispatcher.
            tcs.Task.ContinueWith(t =>
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    PhoneNumber.LostFocus -= cancel;
                });
                if (AppBar != null)
                {
                    (AppBar.Buttons[0] as Microsoft.Phone.Shell.ApplicationBarIconButton).Click -= accept;
                }
                if (AppBar != null)
                {
                    (AppBar.Buttons[1] as Microsoft.Phone.Shell.ApplicationBarIconButton).Click -= reject;
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Searches the phone's contacts for the number and builds the option shown in slot 0: a
        /// matching contact's display name plus the kind label of its matching number, or the
        /// number itself as the name. A blank number resolves at once to an empty option with no
        /// search.
        /// </summary>
        private Task<ForwardingOption> ResolveNumber(string displayName, string number)
        {

            TaskCompletionSource<ForwardingOption> tcs = new TaskCompletionSource<ForwardingOption>();
            Contacts contacts = new Contacts();
            if (String.IsNullOrWhiteSpace(number))
            {
                tcs.SetResult(new ForwardingOption());
                return tcs.Task;
            }
            EventHandler<ContactsSearchEventArgs> captureResults = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    // The option's Number is always the cleaned input, whatever formatting the
                    // contact entry uses.
                    ForwardingOption t = new ForwardingOption { Name = displayName, Number = CleanupNumber(number), NumberKind = String.Empty };
                    foreach (Contact contact in e.Results)
                    {
                        // A non-empty displayName limits the match to contacts with exactly that
                        // name; callers in this control always pass an empty one.
                        if (String.IsNullOrWhiteSpace(displayName) || contact.DisplayName.Equals(displayName))
                        {
                            foreach (ContactPhoneNumber cpn in contact.PhoneNumbers)
                            {
                                string num = CleanupNumber(cpn.PhoneNumber);
                                if (IsSameNumber(num, number))
                                {
                                    t.Name = contact.DisplayName;
                                    t.NumberKind = CallForwardingControl.NumberKindLabel(cpn.Kind);
                                    break;
                                }
                            }
                        }
                        // The search stops at the first contact whose matching number has a label;
                        // a match whose kind maps to an empty label does not stop it, so a later
                        // contact can still replace the name.
                        if (!String.IsNullOrWhiteSpace(t.NumberKind))
                        {
                            break;
                        }
                    }
                    if (String.IsNullOrWhiteSpace(t.Name))
                    {
                        // In a right-to-left layout the number is prefixed with the character
                        // 0x200E.
                        if (App.IsRightToLeft()) {
                            string lrm = (char)0x200e + "";
                            t.Name = lrm + t.Number;
                        } else {
                            t.Name = t.Number;
                        }
                        // Ensures that a number shown as its own name carries no kind label.
                        t.NumberKind = String.Empty;
                    }
                    tcs.SetResult(t);
                }
            };
            contacts.SearchCompleted += captureResults;
            tcs.Task.ContinueWith(t =>
            {
                contacts.SearchCompleted -= captureResults;
            });
            // The SearchCompleted handler is attached before the search is posted to the
            // Dispatcher.
            this.Dispatcher.BeginInvoke(() =>
            {
                contacts.SearchAsync(number, FilterKind.PhoneNumber, null);
            });
            return tcs.Task;
        }

        private void EnableForwarding_Checked(object sender, RoutedEventArgs e)
        {
            // The handlers below turn the box only while it is disabled, so only a user's turn is
            // reported.
            if (!EnableForwarding.IsEnabled)
            {
                return;
            }
            if (!String.IsNullOrWhiteSpace(Name))
            {
                App.AnalyticsUserLog(String.Format("{0}_ForwardingEnabled", Name));
            }
            if (SettingChanged != null)
            {
                SettingChanged(this, new SettingEventArgs(Setting, (ForwardingChoice.Items[0] as ForwardingOption).Number));
            }
        }

        /// <summary>
        /// Sends an empty string, meaning forwarding off for this Setting.
        /// </summary>
        private void EnableForwarding_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!EnableForwarding.IsEnabled)
            {
                return;
            }
            if (!String.IsNullOrWhiteSpace(Name))
            {
                App.AnalyticsUserLog(String.Format("{0}_ForwardingDisabled", Name));
            }
            if (SettingChanged != null)
            {
                SettingChanged(this, new SettingEventArgs(Setting, String.Empty));
            }
        }

        /// <summary>
        /// Disables the box and replaces the picker and text box with progress and the checking
        /// text until a success or error event arrives.
        /// </summary>
        public void CheckingHandler(object sender, SettingEventArgs e)
        {
            if (e.Setting == Setting && !IsMinimized)
            {
                App.Log(String.Format("CallForwardingControl[{0}]: Checking...", Name));
                EnableForwarding.IsEnabled = false;
                StatusInfoText.Text = NetworkSetting.Resources.AppResources.NwwpNetworkCheckingText;
                StatusInfoText.Visibility = Visibility.Visible;
                ForwardingProgressBar.Visibility = Visibility.Visible;
                ForwardingChoice.Visibility = Visibility.Collapsed;
                PhoneNumber.Visibility = Visibility.Collapsed;
            }
        }

        public void SavingHandler(object sender, SettingEventArgs e)
        {
            if (e.Setting == Setting && !IsMinimized)
            {
                App.Log(String.Format("CallForwardingControl[{0}]: Saving...", Name));
                EnableForwarding.IsEnabled = false;
                StatusInfoText.Text = NetworkSetting.Resources.AppResources.NwwpNetworkSavingText;
                StatusInfoText.Visibility = Visibility.Visible;
                ForwardingProgressBar.Visibility = Visibility.Visible;
                ForwardingChoice.Visibility = Visibility.Collapsed;
                PhoneNumber.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hides progress and leaves only the error text; the picker stays hidden until
        /// SuccessHandler runs.
        /// </summary>
        public void ErrorHandler(object sender, SettingEventArgs e)
        {
            if (e.Setting == Setting && !IsMinimized)
            {
                if (!String.IsNullOrWhiteSpace(Name))
                {
                    App.AnalyticsUserLog(String.Format("{0}_NetworkError", Name));
                }
                EnableForwarding.IsEnabled = false;
                // A network error unchecks the disabled box, which sends nothing.
                EnableForwarding.IsChecked = false;
                StatusInfoText.Text = NetworkSetting.Resources.AppResources.NwwpNetworkNetworkErrorText;
                StatusInfoText.Visibility = Visibility.Visible;
                ForwardingProgressBar.Visibility = Visibility.Collapsed;
                ForwardingChoice.Visibility = Visibility.Collapsed;
                PhoneNumber.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// e.Value is the number now set for this Setting, with blank meaning forwarding is off;
        /// the view is rebuilt from it and from slot 0 or the stored number.
        /// </summary>
        public async void SuccessHandler(object sender, SettingEventArgs e)
        {
            if (e.Setting == Setting && !IsMinimized)
            {
                if (!String.IsNullOrWhiteSpace(Name))
                {
                    App.AnalyticsUserLog(String.Format("{0}_UpdatedSuccessfully", Name));
                }
                EnableForwarding.IsEnabled = false;
                // The box is disabled, so turning it here sends nothing back.
                EnableForwarding.IsChecked = !String.IsNullOrWhiteSpace(e.Value);
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                // Seeding the key lets the settings[Name] reads below find a value on first run.
                if (!settings.Contains(Name))
                {
                    settings[Name] = string.Empty;
                }
                // Three cases: a reported number replaces slot 0; with none reported and slot 0
                // empty, the stored number is used with the box enabled but unchecked; otherwise
                // slot 0 is kept and the box is just enabled.
                if (!String.IsNullOrWhiteSpace(e.Value))
                {
                    EnableForwarding.IsEnabled = true;
                    ForwardingChoice.Items[0] = await ResolveNumber(String.Empty, e.Value);
                }
                else if (String.IsNullOrWhiteSpace((ForwardingChoice.Items[0] as ForwardingOption).Number))
                {
                    if (!String.IsNullOrWhiteSpace(settings[Name].ToString()))
                    {
                        EnableForwarding.IsEnabled = true;
                        ForwardingChoice.Items[0] = await ResolveNumber(String.Empty, settings[Name].ToString());
                    }
                    else
                    {
                        // With no number from any source the box stays disabled until the user
                        // picks or types one.
                        ForwardingChoice.Items[0] = new ForwardingOption();
                    }
                }
                else
                {
                    EnableForwarding.IsEnabled = true;
                }
                StatusInfoText.Text = String.Empty;
                StatusInfoText.Visibility = Visibility.Collapsed;
                ForwardingProgressBar.Visibility = Visibility.Collapsed;
                ForwardingChoice.Visibility = Visibility.Visible;
                PhoneNumber.Visibility = Visibility.Collapsed;
                // Storing slot 0's number, not e.Value, keeps the last target after forwarding is
                // turned off, so it can be offered again.
                settings[Name] = (ForwardingChoice.Items[0] as ForwardingOption).Number;
                // Preloads the text box so the next manual entry starts from the current target.
                PhoneNumber.Text = (ForwardingChoice.Items[0] as ForwardingOption).Number;
                ForwardingChoice.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Minimizing unchecks the disabled box, which sends nothing. Restoring shows the checking
        /// text and waits for the status handlers to refresh the view.
        /// </summary>
        public void Minimize(bool state)
        {
            // Both branches leave the box disabled, so only a later SuccessHandler makes it usable
            // again.
            IsMinimized = state;
            if (state)
            {
                EnableForwarding.IsEnabled = false;
                EnableForwarding.IsChecked = false;
                ForwardingChoice.Visibility = Visibility.Collapsed;
                ForwardingProgressBar.Visibility = Visibility.Collapsed;
                PhoneNumber.Visibility = Visibility.Collapsed;
                StatusInfoText.Visibility = Visibility.Collapsed;
            }
            else
            {
                EnableForwarding.IsEnabled = false;
                StatusInfoText.Text = NetworkSetting.Resources.AppResources.NwwpNetworkCheckingText;
                StatusInfoText.Visibility = Visibility.Visible;
                // Unlike CheckingHandler, restoring shows the checking text without the progress
                // bar.
                ForwardingProgressBar.Visibility = Visibility.Collapsed;
                ForwardingChoice.Visibility = Visibility.Collapsed;
                PhoneNumber.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// When the picker leaves Normal mode, for example while open, EnsureVisibility is raised
        /// with empty arguments.
        /// </summary>
        private void ForwardingChoice_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if ((sender as ListPicker).ListPickerMode != ListPickerMode.Normal)
            {
                if (EnsureVisibility != null)
                {
                    EnsureVisibility(this, EventArgs.Empty);
                }
            }
        }
    }
}
