/*
 * Shows and edits one on/off network setting through a toggle switch and a status line. The owning
 * page routes the network manager's checking, saving, error and success events to the four public
 * handlers. Each handler acts only when the event's setting kind matches Setting. User toggles
 * flow the other way, out through SettingChanged. The switch stays disabled from a checking or
 * saving notice until a success with a value arrives, and IsCallWaiting mirrors the last known
 * network state.
 */
using NetworkSetting.Resources;
using NetworkSetting.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NetworkSetting
{
    public partial class CallWaitingControl : UserControl
    {
        public SettingKind Setting { get; set; }
        /// <summary>
        /// Null means the network state is unknown, as after an error or a success without a value;
        /// true and false follow the last "1" or other value received.
        /// </summary>
        public Boolean? IsCallWaiting { get; private set; }

        public event SettingEventHandler SettingChanged;

        public CallWaitingControl()
        {
            App.Log("CallWaitingControl/InitializeComponent");
            InitializeComponent();
            this.Setting = SettingKind.CallWaiting;
            // Checked sends "1" and Unchecked sends "0", the same encoding SuccessHandler expects
            // back. A disabled switch is turned only by the handlers below and sends nothing.
            this.CallWaitingSwitch.Checked += new EventHandler<RoutedEventArgs>((o, e) => { if (SettingChanged != null && CallWaitingSwitch.IsEnabled) { SettingChanged(this, new SettingEventArgs(Setting, "1")); } });
            this.CallWaitingSwitch.Unchecked += new EventHandler<RoutedEventArgs>((o, e) => { if (SettingChanged != null && CallWaitingSwitch.IsEnabled) { SettingChanged(this, new SettingEventArgs(Setting, "0")); } });
        }

        /// <summary>
        /// Checking and saving differ only in the status text; both lock the switch and show the
        /// progress bar until an error or success handler runs.
        /// </summary>
        public void CheckingHandler(object sender, SettingEventArgs e)
        {
            if (e.Setting == this.Setting)
            {
                App.Log("CallWaitingControl/CheckingHandler: Checking...");
                this.CallWaitingSwitch.IsEnabled = false;
                this.CallWaitingStatus.Text = AppResources.NwwpNetworkCheckingText;
                ProgressBarManager.SetProgressBarVisibility(true);
            }
        }

        public void SavingHandler(object sender, SettingEventArgs e)
        {
            if (e.Setting == this.Setting)
            {
                App.Log("CallWaitingControl/SavingHandler: Saving...");
                this.CallWaitingSwitch.IsEnabled = false;
                this.CallWaitingStatus.Text = AppResources.NwwpNetworkSavingText;
                ProgressBarManager.SetProgressBarVisibility(true);
            }
        }

        /// <summary>
        /// The switch is left disabled with its checked state untouched, so only a later success
        /// with a value can unlock it.
        /// </summary>
        public void ErrorHandler(object sender, SettingEventArgs e)
        {
            if (e.Setting == this.Setting)
            {
                App.AnalyticsUserLog("CallWaiting_NetworkError");
                this.CallWaitingSwitch.IsEnabled = false;
                ProgressBarManager.SetProgressBarVisibility(false);
                this.CallWaitingStatus.Text = AppResources.NwwpNetworkNetworkErrorText;
                this.IsCallWaiting = null;
            }
        }

        public void SuccessHandler(object sender, SettingEventArgs e)
        {
            if (e.Setting == this.Setting)
            {
                App.AnalyticsUserLog(String.Format("CallWaiting_Updated_{0}", e.Value));
                // The switch is re-enabled before the value is inspected; the null branch below
                // disables it again.
                this.CallWaitingSwitch.IsEnabled = true;
                ProgressBarManager.SetProgressBarVisibility(false);
                if(e.Value == null)
                {
                    CallWaitingSwitch.IsEnabled = false;
                    CallWaitingStatus.Text = AppResources.NwwpNetworkNetworkErrorText;
                    // The state is unknown: the switch is shown off, and being disabled it sends
                    // no save of off to the manager.
                    CallWaitingSwitch.IsChecked = false;
                    IsCallWaiting = null;
                }
                else if (e.Value.Equals("1"))
                {
                    this.CallWaitingStatus.Text = AppResources.NwwpNetworkCallsCallWaitingOptionOnText;
                    this.CallWaitingSwitch.IsChecked = true;
                    this.IsCallWaiting = true;
                }
                else
                {
                    // Every non-null value other than "1", such as "0" or an empty string, is
                    // shown as off.
                    this.CallWaitingStatus.Text = AppResources.NwwpNetworkCallsCallWaitingOptionOffText;
                    this.CallWaitingSwitch.IsChecked = false;
                    this.IsCallWaiting = false;
                }
            }
        }
    }
}
