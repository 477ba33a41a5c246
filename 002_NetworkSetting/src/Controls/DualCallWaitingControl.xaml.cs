using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NetworkSetting.Resources;

namespace NetworkSetting
{
    public partial class DualCallWaitingControl : UserControl
    {
        /// <summary>
        /// Raised when the user flips the switch, with value "1" for on and "0" for off. It is also
        /// raised when code sets IsChecked on an enabled switch, so a status update can trigger it
        /// again.
        /// </summary>
        public event DualSettingEventHandler SettingChanged;

        public DualSettingKind Setting { get; set; }
        /// <summary>
        /// Null means the state is unknown because of a network error or a null value, not that the
        /// feature is off.
        /// </summary>
        public bool? IsCallWaiting { get; private set; }

        public bool IsSmartDualDisable { get; private set; }
        public bool IsSmartDualFailed { get; private set; }

        public DualCallWaitingControl()
        {
            App.Log("CallWaitingControl/InitializeComponent");
            InitializeComponent();
            Setting = DualSettingKind.CallWaitingSIM1;
            // Checked and Unchecked also fire when SuccessHandler sets IsChecked, so listeners can
            // get an echo of the value they just applied. A disabled switch sends nothing.
            CallWaitingSwitch.Checked += (o, e) =>
            {
                if (SettingChanged != null && CallWaitingSwitch.IsEnabled) SettingChanged(this, new DualSettingEventArgs(Setting, "1"));
            };

            CallWaitingSwitch.Unchecked += (o, e) =>
            {
                if (SettingChanged != null && CallWaitingSwitch.IsEnabled) SettingChanged(this, new DualSettingEventArgs(Setting, "0"));
            };
        }

        /// <summary>
        /// Each handler ignores events for another SIM, so one handler can be wired to the events
        /// of both controls.
        /// </summary>
        public void CheckingHandler(object sender, DualSettingEventArgs e)
        {
            if (e.DualSetting != Setting) return;
            App.Log("CallWaitingControl/CheckingHandler: Checking...");
            // The switch stays disabled while checking, saving or in error until SuccessHandler
            // runs, which stops the user from changing it in the meantime.
            CallWaitingSwitch.IsEnabled = false;
            CallWaitingStatus.Text = AppResources.NwwpNetworkCheckingText;
        }

        public void SavingHandler(object sender, DualSettingEventArgs e)
        {
            if (e.DualSetting != Setting) return;
            App.Log("CallWaitingControl/SavingHandler: Saving...");
            CallWaitingSwitch.IsEnabled = false;
            CallWaitingStatus.Text = AppResources.NwwpNetworkSavingText;
        }

        public void ErrorHandler(object sender, DualSettingEventArgs e)
        {
            if (e.DualSetting != Setting) return;
            App.AnalyticsUserLog("CallWaiting_NetworkError");
            CallWaitingSwitch.IsEnabled = false;
            CallWaitingStatus.Text = AppResources.NwwpNetworkNetworkErrorText;
            IsCallWaiting = null;
        }

        public void SuccessHandler(object sender, DualSettingEventArgs e)
        {
            if (e.DualSetting != Setting) return;
            App.AnalyticsUserLog(string.Format("CallWaiting_Updated_{0}", e.DualSettingValue));
            // When IsSmartDualDisable is set, the switch stays read-only even after a successful
            // read.
            CallWaitingSwitch.IsEnabled = IsSmartDualDisable ? false : true;

            if (IsSmartDualFailed)
            {
                CallWaitingStatus.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                CallWaitingStatus.Foreground = Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush;
            }
            // A null value counts as an error. The switch is shown off but disabled, so no save
            // of off is sent, and IsCallWaiting goes back to unknown.
            if (e.DualSettingValue == null)
            {
                CallWaitingSwitch.IsEnabled = false;
                CallWaitingStatus.Text = AppResources.NwwpNetworkNetworkErrorText;
                CallWaitingSwitch.IsChecked = false;
                IsCallWaiting = null;
            }
            else
            {
                // Only "1" means on; any other non-null value is shown as off.
                if (e.DualSettingValue.Equals("1"))
                {
                    CallWaitingStatus.Text = AppResources.NwwpNetworkCallsCallWaitingOptionOnText;
                    CallWaitingSwitch.IsChecked = true;
                    IsCallWaiting = true;
                }
                else
                {
                    CallWaitingStatus.Text = AppResources.NwwpNetworkCallsCallWaitingOptionOffText;
                    CallWaitingSwitch.IsChecked = false;
                    IsCallWaiting = false;
                }
            }
        }


        /// <summary>
        /// The flag only takes effect on the next SuccessHandler call and does not change the
        /// switch now.
        /// </summary>
        public void SmartDualDisable(bool state)
        {
            IsSmartDualDisable = state;
        }

        public void SmartDualFailed(bool state)
        {
            IsSmartDualFailed = state;
        }
    }
}
