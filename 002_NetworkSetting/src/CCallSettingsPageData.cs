/*
 * Holds the bindable state for the call settings page, on top of the SIM data it inherits from
 * CUiccData. That state covers panel visibilities, phone number and smart forward list selections,
 * the per-SIM status of each smart dual call setting, and the flags and text that drive the smart
 * dual result dialog. Every setter stores the value and raises NotifyPropertyChanged only when it
 * differs from the stored one, so repeating an assignment sends nothing. Callers record
 * LatestSmartDual and the success flags first, then call SetFinalSDdialogVerdict to derive the
 * dialog title and the retry flag.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using NetworkSetting.Resources;
using Microsoft.Phone.Shell; 
using CellNative;
using NetworkSettingRPCClient;
using Nokia.Analytics;
using NetworkPlusCellularPRT;
using System.Collections.ObjectModel;

namespace NetworkSetting
{
    /// <summary>
    /// Class contains data used by CallSettingsPage, values are used with data binding.
    /// </summary>
    public class CCallSettingsPageData : CUiccData
    {
        /// <summary>
        /// Starts at (NetMode)(-1) rather than the enum default of zero. An assignment of
        /// (NetMode)0 therefore still differs from the stored value and raises the DataSIMMode
        /// notification.
        /// </summary>
        private NetMode _dataSIMMode = (NetMode)(-1);
        public NetMode DataSIMMode
        {
            get
            {
                return _dataSIMMode;
            }
            set
            {
                // If the requested mode equals the stored one, the setter returns without raising
                // anything, so a binding is not refreshed by a redundant write.
                if (value != _dataSIMMode)
                {
                    _dataSIMMode = value;
                    NotifyPropertyChanged("DataSIMMode");
                }
            }
        }

        /// <summary>
        /// The call waiting and call forwarding panels both start Collapsed and stay hidden until a
        /// caller assigns Visible.
        /// </summary>
        private Visibility _callWaitingPanel = Visibility.Collapsed;
        public Visibility CallWaitingPanel
        {
            get
            {
                return _callWaitingPanel;
            }
            set
            {
                if (value != _callWaitingPanel)
                {
                    _callWaitingPanel = value;
                    NotifyPropertyChanged("CallWaitingPanel");
                }
            }
        }

        private Visibility _callForwardingPanel = Visibility.Collapsed;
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

        /// <summary>
        /// Has no initializer, so it starts at default(Visibility), which is Visible. The two
        /// panels above start Collapsed.
        /// </summary>
        private Visibility _smartDualSIMPanel;
        public Visibility SmartDualSIMPanel
        {
            get
            {
                return _smartDualSIMPanel;
            }
            set
            {
                if (value != _smartDualSIMPanel)
                {
                    _smartDualSIMPanel = value;
                    NotifyPropertyChanged("SmartDualSIMPanel");
                }
            }
        }

        /// <summary>
        /// Both number strings start empty rather than null. String != compares contents, so
        /// assigning null to an empty number still counts as a change and notifies.
        /// </summary>
        private string _uicc1Number = "";
        public string Uicc1Number
        {
            get
            {
                return _uicc1Number;
            }
            set
            {
                if (value != _uicc1Number)
                {
                    _uicc1Number = value;
                    NotifyPropertyChanged("Uicc1Number");
                }
            }
        }

        private string _uicc2Number = "";
        public string Uicc2Number
        {
            get
            {
                return _uicc2Number;
            }
            set
            {
                if (value != _uicc2Number)
                {
                    _uicc2Number = value;
                    NotifyPropertyChanged("Uicc2Number");
                }
            }
        }

        /// <summary>
        /// Starts true, so this stays enabled until a caller turns it off.
        /// </summary>
        private bool _isAdditionalDualSettingEnable = true;
        public bool IsAdditionalDualSettingEnable
        {
            get
            {
                return _isAdditionalDualSettingEnable;
            }
            set
            {
                if (value != _isAdditionalDualSettingEnable)
                {
                    _isAdditionalDualSettingEnable = value;
                    NotifyPropertyChanged("IsAdditionalDualSettingEnable");
                }
            }
        }

        /// <summary>
        /// The current smart forward selection. On each real change the setter saves the old index
        /// before storing the new one, so the earlier choice can be read back from
        /// PreviousSmartForwardListIndex.
        /// </summary>
        private int _smartForwardListIndex;
        public int SmartForwardListIndex
        {
            get
            {
                return _smartForwardListIndex;
            }
            set
            {
                if (_smartForwardListIndex != value)
                {
                    // Writes the backing field rather than the PreviousSmartForwardListIndex
                    // property, so no PreviousSmartForwardListIndex notification is raised here.
                    // Example: changing from 0 to 2 leaves previous at 0. Assigning 2 again
                    // returns early, and previous stays 0.
                    _previousSmartForwardListIndex = _smartForwardListIndex;
                    _smartForwardListIndex = value;
                    NotifyPropertyChanged("SmartForwardListIndex");
                }
            }
        }

        /// <summary>
        /// Updated silently by each change of SmartForwardListIndex. An explicit assignment through
        /// this setter is the only path that notifies for it.
        /// </summary>
        private int _previousSmartForwardListIndex;
        public int PreviousSmartForwardListIndex
        {
            get
            {
                return _previousSmartForwardListIndex;
            }
            set
            {
                if (_previousSmartForwardListIndex != value)
                {
                    _previousSmartForwardListIndex = value;
                    NotifyPropertyChanged("PreviousSmartForwardListIndex");
                }
            }
        }

        /// <summary>
        /// The page and list selection indexes have no initializer and start at 0.
        /// </summary>
        private int _phoneNbrPageSelectListIndex1;
        public int PhoneNbrPageSelectListIndex1
        {
            get
            {
                return _phoneNbrPageSelectListIndex1;
            }
            set
            {
                if (_phoneNbrPageSelectListIndex1 != value)
                {
                    _phoneNbrPageSelectListIndex1 = value;
                    NotifyPropertyChanged("PhoneNbrPageSelectListIndex1");
                }
            }
        }

        private int _phoneNbrPageSelectListIndex2;
        public int PhoneNbrPageSelectListIndex2
        {
            get
            {
                return _phoneNbrPageSelectListIndex2;
            }
            set
            {
                if (_phoneNbrPageSelectListIndex2 != value)
                {
                    _phoneNbrPageSelectListIndex2 = value;
                    NotifyPropertyChanged("PhoneNbrPageSelectListIndex2");
                }
            }
        }

        private int _phoneNbrSelectListIndex1;
        public int PhoneNbrSelectListIndex1
        {
            get
            {
                return _phoneNbrSelectListIndex1;
            }
            set
            {
                if (_phoneNbrSelectListIndex1 != value)
                {
                    _phoneNbrSelectListIndex1 = value;
                    NotifyPropertyChanged("PhoneNbrSelectListIndex1");
                }
            }
        }

        /// <summary>
        /// Auto-property with no change notification, null until assigned. Replacing the instance
        /// raises no PropertyChanged, so a binding that read the old collection keeps it. Only Add,
        /// Remove and similar calls on that instance reach the UI, through CollectionChanged.
        /// </summary>
        public ObservableCollection<string> PhoneNbrSelectList1
        {
            get;
            set;
        }

        private int _phoneNbrSelectListIndex2;
        public int PhoneNbrSelectListIndex2
        {
            get
            {
                return _phoneNbrSelectListIndex2;
            }
            set
            {
                if (_phoneNbrSelectListIndex2 != value)
                {
                    _phoneNbrSelectListIndex2 = value;
                    NotifyPropertyChanged("PhoneNbrSelectListIndex2");
                }
            }
        }

        /// <summary>
        /// Same as PhoneNbrSelectList1: null until assigned, and replacing the instance raises no
        /// notification.
        /// </summary>
        public ObservableCollection<string> PhoneNbrSelectList2
        {
            get;
            set;
        }

        /// <summary>
        /// Same behaviour as the phone number lists. Its selection and the previous selection are
        /// held in SmartForwardListIndex and PreviousSmartForwardListIndex.
        /// </summary>
        public ObservableCollection<string> SmartForwardList
        {
            get;
            set;
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _smartDualWaitingForNumber = false;
        public bool SmartDualWaitingForNumber
        {
            get
            {
                return _smartDualWaitingForNumber;
            }
            set
            {
                if (value != _smartDualWaitingForNumber)
                {
                    _smartDualWaitingForNumber = value;
                    NotifyPropertyChanged("SmartDualWaitingForNumber");
                }
            }
        }

        /// <summary>
        /// Starts at 0 and notifies only on a change.
        /// </summary>
        private int _selectedSDIndexBeforeWaiting;
        public int SelectedSDIndexBeforeWaiting
        {
            get
            {
                return _selectedSDIndexBeforeWaiting;
            }
            set
            {
                if (_selectedSDIndexBeforeWaiting != value)
                {
                    _selectedSDIndexBeforeWaiting = value;
                    NotifyPropertyChanged("SelectedSDIndexBeforeWaiting");
                }
            }
        }

        /// <summary>
        /// The two SIM-in-use flags and the two removed-SIM flags below all start false, and each
        /// is set independently of the others.
        /// </summary>
        private bool _differentSIM1InUse = false;

        public bool DifferentSIM1InUse
        {
            get { return _differentSIM1InUse; }
            set 
            {
                if (value != _differentSIM1InUse)
                {
                    _differentSIM1InUse = value;
                    NotifyPropertyChanged("DifferentSIM1InUse");
                }
            }
        }

        private bool _differentSIM2InUse = false;

        public bool DifferentSIM2InUse
        {
            get { return _differentSIM2InUse; }
            set 
            {
                if (value != _differentSIM2InUse)
                {
                    _differentSIM2InUse = value;
                    NotifyPropertyChanged("DifferentSIM2InUse");
                }
            }
        }

        private bool _previouslyUsedSIM1InSDIsRemoved = false;

        public bool PreviouslyUsedSIM1InSDIsRemoved
        {
            get { return _previouslyUsedSIM1InSDIsRemoved; }
            set 
            {
                if (value != _previouslyUsedSIM1InSDIsRemoved)
                {
                    _previouslyUsedSIM1InSDIsRemoved = value;
                    NotifyPropertyChanged("PreviouslyUsedSIM1InSDIsRemoved");
                }
            }
        }

        private bool _previouslyUsedSIM2InSDIsRemoved = false;

        public bool PreviouslyUsedSIM2InSDIsRemoved
        {
            get { return _previouslyUsedSIM2InSDIsRemoved; }
            set 
            {
                if (value != _previouslyUsedSIM2InSDIsRemoved)
                {
                    _previouslyUsedSIM2InSDIsRemoved = value;
                    NotifyPropertyChanged("PreviouslyUsedSIM2InSDIsRemoved");
                }
            }
        }

        /// <summary>
        /// SetFinalSDdialogVerdict compares this value with NetworkSettingConstants.INDEX_SD_OFF to
        /// choose which success flag decides the verdict. It starts at 0.
        /// </summary>
        private int _latestSmartDual;
        public int LatestSmartDual
        {
            get
            {
                return _latestSmartDual;
            }
            set
            {
                if (_latestSmartDual != value)
                {
                    _latestSmartDual = value;
                    NotifyPropertyChanged("LatestSmartDual");
                }
            }
        }

        /// <summary>
        /// The two initialization flags start false. Nothing in this class sets them, so they
        /// change only when a caller assigns them.
        /// </summary>
        private bool _phoneNumberControlsInitialized;
        public bool PhoneNumberControlsInitialized
        {
            get
            {
                return _phoneNumberControlsInitialized;
            }
            set
            {
                if (value != _phoneNumberControlsInitialized)
                {
                    _phoneNumberControlsInitialized = value;
                    NotifyPropertyChanged("PhoneNumberControlsInitialized");
                }
            }
        }

        private bool _smartDualControlInitialized;
        public bool SmartDualControlInitialized
        {
            get
            {
                return _smartDualControlInitialized;
            }
            set
            {
                if (value != _smartDualControlInitialized)
                {
                    _smartDualControlInitialized = value;
                    NotifyPropertyChanged("SmartDualControlInitialized");
                }
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _oemCanNeedsReinitialization = false;
        public bool OemCanNeedsReinitialization
        {
            get
            {
                return _oemCanNeedsReinitialization;
            }
            set
            {
                if (value != _oemCanNeedsReinitialization)
                {
                    _oemCanNeedsReinitialization = value;
                    NotifyPropertyChanged("OemCanNeedsReinitialization");
                }
            }
        }

        /// <summary>
        /// Both forwarding numbers start empty, so assigning null counts as a change, as it does
        /// for the other strings here.
        /// </summary>
        private string _cFUnreachableNumber1 = "";
        public string CFUnreachableNumber1
        {
            get
            {
                return _cFUnreachableNumber1;
            }
            set
            {
                if (value != _cFUnreachableNumber1)
                {
                    _cFUnreachableNumber1 = value;
                    NotifyPropertyChanged("CFUnreachableNumber1");
                }
            }
        }

        private string _cFUnreachableNumber2 = "";
        public string CFUnreachableNumber2
        {
            get
            {
                return _cFUnreachableNumber2;
            }
            set
            {
                if (value != _cFUnreachableNumber2)
                {
                    _cFUnreachableNumber2 = value;
                    NotifyPropertyChanged("CFUnreachableNumber2");
                }
            }
        }

        /// <summary>
        /// Starts false and is not read by SetFinalSDdialogVerdict.
        /// </summary>
        private bool _smartDualSettingFailedRevertBack = false;
        public bool SmartDualSettingFailedRevertBack
        {
            get
            {
                return _smartDualSettingFailedRevertBack;
            }
            set
            {
                if (value != _smartDualSettingFailedRevertBack)
                {
                    _smartDualSettingFailedRevertBack = value;
                    NotifyPropertyChanged("SmartDualSettingFailedRevertBack");
                }
            }
        }

        /// <summary>
        /// The removal, preparation and setting success flags all start true. A verdict computed
        /// before any outcome is recorded therefore gives the info title and no retry.
        /// </summary>
        private bool _smartDualRemovalSucceeded = true;
        public bool SmartDualRemovalSucceeded
        {
            get
            {
                return _smartDualRemovalSucceeded;
            }
            set
            {
                if (value != _smartDualRemovalSucceeded)
                {
                    _smartDualRemovalSucceeded = value;
                    NotifyPropertyChanged("SmartDualRemovalSucceeded");
                }
            }
        }

        /// <summary>
        /// Not read by SetFinalSDdialogVerdict; only the removal and setting flags take part in the
        /// verdict.
        /// </summary>
        private bool _smartDualPreperationSucceeded = true;
        public bool SmartDualPreperationSucceeded
        {
            get
            {
                return _smartDualPreperationSucceeded;
            }
            set
            {
                if (value != _smartDualPreperationSucceeded)
                {
                    _smartDualPreperationSucceeded = value;
                    NotifyPropertyChanged("SmartDualPreperationSucceeded");
                }
            }
        }

        private bool _smartDualSettingSucceeded = true;
        public bool SmartDualSettingSucceeded
        {
            get
            {
                return _smartDualSettingSucceeded;
            }
            set
            {
                if (value != _smartDualSettingSucceeded)
                {
                    _smartDualSettingSucceeded = value;
                    NotifyPropertyChanged("SmartDualSettingSucceeded");
                }
            }
        }

        /// <summary>
        /// The six per-SIM status fields have no initializer, so each starts at the zero value of
        /// SmartDualCallSettingState.
        /// </summary>
        private SmartDualCallSettingState _cWSIM1SDStatus;
        public SmartDualCallSettingState CWSIM1SDStatus
        {
            get
            {
                return _cWSIM1SDStatus;
            }
            set
            {
                if (value != _cWSIM1SDStatus)
                {
                    _cWSIM1SDStatus = value;
                    NotifyPropertyChanged("CWSIM1SDStatus");
                }
            }
        }

        private SmartDualCallSettingState _cWSIM2SDStatus;
        public SmartDualCallSettingState CWSIM2SDStatus
        {
            get
            {
                return _cWSIM2SDStatus;
            }
            set
            {
                if (value != _cWSIM2SDStatus)
                {
                    _cWSIM2SDStatus = value;
                    NotifyPropertyChanged("CWSIM2SDStatus");
                }
            }
        }

        private SmartDualCallSettingState _cFUnreachableSIM1SDStatus;
        public SmartDualCallSettingState CFUnreachableSIM1SDStatus
        {
            get
            {
                return _cFUnreachableSIM1SDStatus;
            }
            set
            {
                if (value != _cFUnreachableSIM1SDStatus)
                {
                    _cFUnreachableSIM1SDStatus = value;
                    NotifyPropertyChanged("CFUnreachableSIM1SDStatus");
                }
            }
        }

        private SmartDualCallSettingState _cFUnreachableSIM2SDStatus;
        public SmartDualCallSettingState CFUnreachableSIM2SDStatus
        {
            get
            {
                return _cFUnreachableSIM2SDStatus;
            }
            set
            {
                if (value != _cFUnreachableSIM2SDStatus)
                {
                    _cFUnreachableSIM2SDStatus = value;
                    NotifyPropertyChanged("CFUnreachableSIM2SDStatus");
                }
            }
        }

        private SmartDualCallSettingState _cFUnconditionalSIM1SDStatus;
        public SmartDualCallSettingState CFUnconditionalSIM1SDStatus
        {
            get
            {
                return _cFUnconditionalSIM1SDStatus;
            }
            set
            {
                if (value != _cFUnconditionalSIM1SDStatus)
                {
                    _cFUnconditionalSIM1SDStatus = value;
                    NotifyPropertyChanged("CFUnconditionalSIM1SDStatus");
                }
            }
        }

        private SmartDualCallSettingState _cFUnconditionalSIM2SDStatus;
        public SmartDualCallSettingState CFUnconditionalSIM2SDStatus
        {
            get
            {
                return _cFUnconditionalSIM2SDStatus;
            }
            set
            {
                if (value != _cFUnconditionalSIM2SDStatus)
                {
                    _cFUnconditionalSIM2SDStatus = value;
                    NotifyPropertyChanged("CFUnconditionalSIM2SDStatus");
                }
            }
        }

        /// <summary>
        /// Starts at 0. AllSettingsFailed compares it with NoOfSmartDualSettings.
        /// </summary>
        private int _noOfSmartDualFailedSettings;

        public int NoOfSmartDualFailedSettings
        {
            get { return _noOfSmartDualFailedSettings; }
            set
            {
                if (value != _noOfSmartDualFailedSettings)
                {
                    _noOfSmartDualFailedSettings = value;
                    NotifyPropertyChanged("NoOfSmartDualFailedSettings");
                }
            }
        }

        /// <summary>
        /// Starts at 0. It is the total that AllSettingsFailed compares the failed count against.
        /// </summary>
        private int _noOfSmartDualSettings;

        public int NoOfSmartDualSettings
        {
            get { return _noOfSmartDualSettings; }
            set 
            {
                if (value != _noOfSmartDualSettings)
                {
                    _noOfSmartDualSettings = value;
                    NotifyPropertyChanged("NoOfSmartDualSettings");
                }
            }
        }

        /// <summary>
        /// Returns true only when the failed count equals the total. Example: 3 failed of 3 gives
        /// true, and 2 of 3 gives false. A failed count above the total also gives false. With both
        /// counters at their starting 0, the counts are equal and the result is true.
        /// </summary>
        public bool AllSettingsFailed()
        {
            if (NoOfSmartDualFailedSettings == NoOfSmartDualSettings)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts at the zero value of SmartDualTextStates and notifies only on a change.
        /// </summary>
        private SmartDualTextStates _smartDualTextBinder;
        public SmartDualTextStates SmartDualTextBinder
        {
            get
            {
                return _smartDualTextBinder;
            }
            set
            {
                if (value != _smartDualTextBinder)
                {
                    _smartDualTextBinder = value;
                    NotifyPropertyChanged("SmartDualTextBinder");
                }
            }
        }

        /// <summary>
        /// Starts false. It is set independently of SmartDualDialogOkButtonOnly.
        /// </summary>
        private bool _smartDualDialogOkAndRetryButtons;

        public bool SmartDualDialogOkAndRetryButtons
        {
            get { return _smartDualDialogOkAndRetryButtons; }
            set 
            {
                if (value != _smartDualDialogOkAndRetryButtons)
                {
                    _smartDualDialogOkAndRetryButtons = value;
                    NotifyPropertyChanged("SmartDualDialogOkAndRetryButtons");
                }
            }
        }


        /// <summary>
        /// Starts false. It is set independently of SmartDualDialogOkAndRetryButtons.
        /// </summary>
        private bool _smartDualDialogOkButtonOnly;

        public bool SmartDualDialogOkButtonOnly
        {
            get { return _smartDualDialogOkButtonOnly; }
            set 
            {
                if (value != _smartDualDialogOkButtonOnly)
                {
                    _smartDualDialogOkButtonOnly = value;
                    NotifyPropertyChanged("SmartDualDialogOkButtonOnly");
                }
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _isDualSIMUriLaunch = false;
        
        public bool IsDualSIMUriLaunch
        {
            get
            {
                return _isDualSIMUriLaunch;
            }
            set
            {
                if (value != _isDualSIMUriLaunch)
                {
                    _isDualSIMUriLaunch = value;
                    NotifyPropertyChanged("IsDualSIMUriLaunch");
                }
            }
        }

        /// <summary>
        /// Starts empty. SetFinalSDdialogVerdict fills it with one of two AppResources title
        /// strings.
        /// </summary>
        private string _finalSDdialogVerdict = "";

        public string FinalSDdialogVerdict
        {
            get { return _finalSDdialogVerdict; }
            set 
            {
                if (value != _finalSDdialogVerdict)
                {
                    _finalSDdialogVerdict = value;
                    NotifyPropertyChanged("FinalSDdialogVerdict");
                }
            }
        }

        /// <summary>
        /// When LatestSmartDual equals INDEX_SD_OFF, SmartDualRemovalSucceeded decides; for any
        /// other value, SmartDualSettingSucceeded decides. Success gives the info title with
        /// SmartDualDialogTryAgain false, and failure gives the error title with it true. Example:
        /// LatestSmartDual at INDEX_SD_OFF and removal false gives the error title and a retry,
        /// whatever SmartDualSettingSucceeded holds.
        /// </summary>
        public void SetFinalSDdialogVerdict()
        {
            if (LatestSmartDual == NetworkSettingConstants.INDEX_SD_OFF)
            {
                if (SmartDualRemovalSucceeded)
                {
                    // In every branch the retry flag is written before the verdict. A handler
                    // reacting to the FinalSDdialogVerdict notification therefore already reads
                    // the matching SmartDualDialogTryAgain. If the title equals the stored one,
                    // only the retry flag can notify.
                    SmartDualDialogTryAgain = false;
                    FinalSDdialogVerdict = AppResources.NwwpNetworkDualSIMInfoDialogTitleText;
                }
                else
                {
                    SmartDualDialogTryAgain = true;
                    FinalSDdialogVerdict = AppResources.NwwpNetworkDualSIMDialogErrorTitleText;
                }
            }
            else
            {
                // Reached for every LatestSmartDual value other than INDEX_SD_OFF.
                // SmartDualRemovalSucceeded is not consulted here.
                if (SmartDualSettingSucceeded)
                {
                    SmartDualDialogTryAgain = false;
                    FinalSDdialogVerdict = AppResources.NwwpNetworkDualSIMInfoDialogTitleText;
                }
                else
                {
                    SmartDualDialogTryAgain = true;
                    FinalSDdialogVerdict = AppResources.NwwpNetworkDualSIMDialogErrorTitleText;
                }
            }
        }

        /// <summary>
        /// Starts true.
        /// </summary>
        private bool _cellularSettingsAvailable = true;

        public bool CellularSettingsAvailable
        {
            get { return _cellularSettingsAvailable; }
            set
            {
                if (value != _cellularSettingsAvailable)
                {
                    _cellularSettingsAvailable = value;
                    NotifyPropertyChanged("CellularSettingsAvailable");
                }
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _isVolteEnabled = false;

        public bool IsVolteEnabled
        {
            get { return _isVolteEnabled; }
            set
            {
                if (value != _isVolteEnabled)
                {
                    _isVolteEnabled = value;
                    NotifyPropertyChanged("IsVolteEnabled");
                }
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _smartDualDialog4Gtext;

        public bool SmartDualDialog4Gtext
        {
            get { return _smartDualDialog4Gtext; }
            set
            {
                if (value != _smartDualDialog4Gtext)
                {
                    _smartDualDialog4Gtext = value;
                    NotifyPropertyChanged("SmartDualDialog4Gtext");
                }
            }
        }

        /// <summary>
        /// Starts false. SetFinalSDdialogVerdict sets it true in the failure branches and false in
        /// the success branches.
        /// </summary>
        private bool _SmartDualDialogTryAgain;

        public bool SmartDualDialogTryAgain
        {
            get { return _SmartDualDialogTryAgain; }
            set
            {
                if (value != _SmartDualDialogTryAgain)
                {
                    _SmartDualDialogTryAgain = value;
                    NotifyPropertyChanged("SmartDualDialogTryAgain");
                }
            }
        }
    }
}
