/*
 * Holds the state of a network settings page as bindable properties: panel visibilities, switch
 * state and text, a call counter string, and flags for whether initialization steps succeeded.
 * Every setter stores the new value and calls NotifyPropertyChanged with the property's name only
 * when the value differs, so assigning the current value again stays silent.
 * RefreshCallSettingPanelIsDone is the one property with side effects: turning it true raises
 * StopProgressBar and enables femtocell search. The femtocell search setter in turn refuses to
 * enable before that refresh is done.
 */
using System.Windows;
using System;

namespace NetworkSetting
{
    /// <summary>
    /// Gets NotifyPropertyChanged from ObservableObject; each setter passes its own property name
    /// as a string, so renaming a property means updating that string too.
    /// </summary>
    public class CMainPageData : ObservableObject
    {        
        #region Member Variables
        /// <summary>
        /// All panels start collapsed and the call settings button starts disabled until something
        /// sets them.
        /// </summary>
        private Visibility _callSettingsPanelVisible = Visibility.Collapsed;

        private bool _callSettingsButtonEnabled = false;

        /// <summary>
        /// Gate for femtocell search: it stays false until the call settings refresh completes, see
        /// IsFemtoCellSearchEnabled.
        /// </summary>
        private bool _refreshCallSettingPanelIsDone;

        private Visibility _showFemtocellSearchPanel = Visibility.Collapsed;

        private bool _isFemtoCellSearchEnabled;

        private Visibility _force3GSwitchVisible = Visibility.Collapsed;

        /// <summary>
        /// The switch label starts as a resource string and is replaced through
        /// Force3GSwitchContent.
        /// </summary>
        private string _force3GSwitchContent = Resources.AppResources.NwwpNetworkCallsCallWaitingOptionOffText;

        private bool _isForce3GSwitchChecked;

        private Visibility _smsSettingsPanelVisible = Visibility.Collapsed;

        private Visibility _voiceCallCounterPanelVisible = Visibility.Collapsed;

        /// <summary>
        /// Starts as a zero hh:mm:ss reading.
        /// </summary>
        private string _voiceCounterText = "00:00:00";

        private bool _oemCellularInitializationSucceeded = false;

        /// <summary>
        /// The UICC data flag starts true, unlike the OEM cellular flag, which starts false.
        /// </summary>
        private bool _uiccDataInitializationSucceeded = true;

        private bool _isUiccSlot2Exist = false;
        #endregion

        #region Public Events
        /// <summary>
        /// Raised when RefreshCallSettingPanelIsDone turns true; the null-conditional call does
        /// nothing when there are no subscribers.
        /// </summary>
        public event EventHandler StopProgressBar;

        #endregion

        #region Public Observable Properties
        public Visibility CallSettingsPanelVisible
        {
            get
            {
                return _callSettingsPanelVisible;
            }
            set
            {
                // Equality guard, repeated in every setter: assigning the current value changes
                // nothing and raises no notification.
                if (value != _callSettingsPanelVisible)
                {
                    _callSettingsPanelVisible = value;
                    NotifyPropertyChanged("CallSettingsPanelVisible");
                }
            }
        } // CallSettingsPanelVisible property
        
        public bool CallSettingsButtonEnabled
        {
            get
            {
                return _callSettingsButtonEnabled;
            }
            set
            {
                if (value != _callSettingsButtonEnabled)
                {
                    _callSettingsButtonEnabled = value;
                    NotifyPropertyChanged("CallSettingsButtonEnabled");
                }
            }
        } // CallSettingsButtonEnabled property

        public bool RefreshCallSettingPanelIsDone
        {
            get
            {
                return _refreshCallSettingPanelIsDone;
            }
            set
            {
                if (value != _refreshCallSettingPanelIsDone)
                {
                    // The field is assigned before femtocell search is enabled because the
                    // IsFemtoCellSearchEnabled setter reads RefreshCallSettingPanelIsDone;
                    // assigning it afterwards would leave search disabled.
                    _refreshCallSettingPanelIsDone = value;
                    // Only the false-to-true change acts here; setting it back to false neither
                    // raises the event nor disables femtocell search.
                    if (_refreshCallSettingPanelIsDone)
                    {

                        // Progress stops first, then femtocell search is enabled, and this
                        // property's own notification comes last, after the femtocell one.
                        StopProgressBar?.Invoke(this, new EventArgs());

                        IsFemtoCellSearchEnabled = true;
                    }
                    NotifyPropertyChanged("RefreshCallSettingPanelIsDone");
                }
            }
        } // RefreshCallSettingPanelIsDone property

        public Visibility ShowFemtocellSearchPanel
        {
            get
            {
                return _showFemtocellSearchPanel;
            }
            set
            {
                if (value != _showFemtocellSearchPanel)
                {
                    _showFemtocellSearchPanel = value;
                    NotifyPropertyChanged("ShowFemtocellSearchPanel");
                }
            }
        } // ShowFemtocellSearchPanel property

        public bool IsFemtoCellSearchEnabled
        {
            get
            {
                return _isFemtoCellSearchEnabled;
            }
            set
            {
                if (value != _isFemtoCellSearchEnabled)
                {
                    // Enabling takes effect only once the call settings refresh is done. Example:
                    // with the refresh not done, setting true stores false, yet the guard already
                    // passed, so a notification is still raised; when the refresh later completes,
                    // its setter assigns true here and true is stored.
                    _isFemtoCellSearchEnabled = value && RefreshCallSettingPanelIsDone;
                    NotifyPropertyChanged("IsFemtoCellSearchEnabled");
                }
            }
        } // IsFemtoCellSearchEnabled property

        public Visibility Force3GSwitchVisible
        {
            get
            {
                return _force3GSwitchVisible;
            }
            set
            {
                if (value != _force3GSwitchVisible)
                {
                    _force3GSwitchVisible = value;
                    NotifyPropertyChanged("Force3GSwitchVisible");
                }
            }
        } // Force3GSwitchVisible property

        public string Force3GSwitchContent
        {
            get
            {
                return _force3GSwitchContent;
            }
            set
            {
                if (value != _force3GSwitchContent)
                {
                    _force3GSwitchContent = value;
                    NotifyPropertyChanged("Force3GSwitchContent");
                }
            }
        } // Force3GSwitchContent property

        public bool IsForce3GSwitchChecked
        {
            get
            {
                return _isForce3GSwitchChecked;
            }
            set
            {
                if (value != _isForce3GSwitchChecked)
                {
                    _isForce3GSwitchChecked = value;
                    NotifyPropertyChanged("IsForce3GSwitchChecked");
                }
            }
        } // IsForce3GSwitchChecked property

        public Visibility SmsSettingsPanelVisible
        {
            get
            {
                return _smsSettingsPanelVisible;
            }
            set
            {
                if (value != _smsSettingsPanelVisible)
                {
                    _smsSettingsPanelVisible = value;
                    NotifyPropertyChanged("SmsSettingsPanelVisible");
                }
            }
        } // SmsSettingsPanelVisible property

        public Visibility VoiceCallCounterPanelVisible
        {
            get
            {
                return _voiceCallCounterPanelVisible;
            }
            set
            {
                if (value != _voiceCallCounterPanelVisible)
                {
                    _voiceCallCounterPanelVisible = value;
                    NotifyPropertyChanged("VoiceCallCounterPanelVisible");
                }
            }
        } // VoiceCallCounterPanelVisible property

        public string VoiceCounterText
        {
            get
            {
                return _voiceCounterText;
            }
            set
            {
                // Strings compare by value here, so assigning an equal counter text raises
                // nothing.
                if (value != _voiceCounterText)
                {
                    _voiceCounterText = value;
                    NotifyPropertyChanged("VoiceCounterText");
                }
            }
        } // VoiceCounterText property

        public bool IsUiccSlot2Exist
        {
            get
            {
                return _isUiccSlot2Exist;
            }
            set
            {
                if (value != _isUiccSlot2Exist)
                {
                    _isUiccSlot2Exist = value;
                    NotifyPropertyChanged("IsUiccSlot2Exist");
                }
            }
        } // IsUiccSlot2Exist property

        /// <summary>
        /// The initialization flags are plain stored values; this class takes no action when they
        /// change.
        /// </summary>
        public bool OemCellularInitializationSucceeded
        {
            get
            {
                return _oemCellularInitializationSucceeded;
            }
            set
            {
                if (value != _oemCellularInitializationSucceeded)
                {
                    _oemCellularInitializationSucceeded = value;
                    NotifyPropertyChanged("OemCellularInitializationSucceeded");
                }
            }
        } // OemCellularInitializationSucceeded property
        
        public bool UiccDataInitializationSucceeded
        {
            get
            {
                return _uiccDataInitializationSucceeded;
            }
            set
            {
                if (value != _uiccDataInitializationSucceeded)
                {
                    _uiccDataInitializationSucceeded = value;
                    NotifyPropertyChanged("UiccDataInitializationSucceeded");
                }
            }
        } // UiccDataInitializationSucceeded property

        #endregion        
    }
}
