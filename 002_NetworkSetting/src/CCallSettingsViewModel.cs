/*
 * Exposes bindable visibilities for the call waiting and call forwarding panels, raising a change
 * notification only when a value really changes. RefreshVisibilities reads a hide value from the
 * registry through App.Native and sets both the caller's ref flags and the two panels from it, so
 * the flags and the visibilities always agree after a call.
 */
using System.Linq;
using System.Windows;

namespace NetworkSetting
{
    public class CCallSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// Registry key path; HIDE_CALL_SETTINGS is the value name read under it.
        /// </summary>
        string NETWORK_SETTINGS_KEY = @"Software\OEM\Nokia\NetworkSettings";
        string HIDE_CALL_SETTINGS = "HideCallSettings";

        Visibility _callWaitingPanel = Visibility.Collapsed;
        public Visibility CallWaitingPanel
        {
            get
            {
                return _callWaitingPanel;
            }
            set
            {
                // Skipping equal values avoids raising redundant PropertyChanged events for bound
                // controls.
                if (value != _callWaitingPanel)
                {
                    _callWaitingPanel = value;
                    NotifyPropertyChanged("CallWaitingPanel");
                }
            }
        }

        //CallForwarding
        Visibility _callForwardingPanel = Visibility.Collapsed;
        public Visibility CallForwardingPanel
        {
            get
            {
                return _callForwardingPanel;
            }
            set
            {
                if (value != _callForwardingPanel)
                {
                    _callForwardingPanel = value;
                    NotifyPropertyChanged("CallForwardingPanel");
                }
            }
        }

        public CCallSettingsViewModel()
        {

        }

        /// <summary>
        /// Reads the hide command for call settings and sets the panel visibilities.
        /// </summary>
        /// <param name="callWaiting">Used for setting visibility of call waiting panel </param>
        /// <param name="callForwarding">Used for setting visibility of call forwarding panel </param>
        public void RefreshVisibilities(ref bool callWaiting, ref bool callForwarding)
        {
            App.Log("CallSettingsPage/OnNavigatedTo: Refresh Visibility");

            // Read data from native side
            int registryValue; // Hide command
            // Value mapping: 1 hides both panels, 2 shows both, and any other value shows call
            // waiting only; for example 0 gives callWaiting true and callForwarding false.
            if (App.Native != null && App.Native.RegistryValueExists(NETWORK_SETTINGS_KEY, HIDE_CALL_SETTINGS))
            {
                registryValue = App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, HIDE_CALL_SETTINGS);
                //Call Waiting
                callWaiting = registryValue != 1;
                CallWaitingPanel = callWaiting == true ? Visibility.Visible : Visibility.Collapsed;

                //Call Forwarding
                callForwarding = registryValue == 2;
                CallForwardingPanel = callForwarding == true ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                // When native access is unavailable or the value is absent, both panels stay
                // hidden and both flags are false.
                callWaiting = false;
                CallWaitingPanel = Visibility.Collapsed;

                callForwarding = false;
                CallForwardingPanel = Visibility.Collapsed;
            }
        }
    }
}
