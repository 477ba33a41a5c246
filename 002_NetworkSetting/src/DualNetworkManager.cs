/*
 * Drives call-waiting and call-forwarding settings for two SIM slots through App.uiccInfoPrt and
 * reports progress to the UI through events. Refresh reads a list of settings, UpdateSetting
 * writes one setting and reads it back, and SmartDualHandler runs a preparation, a removal and an
 * addition step that clear unconditional forwarding and then set up call waiting and unreachable
 * forwarding between the slots. Each of these entry points first re-initializes the OEM channel
 * when the view model asks for it and caches DataSIMMode. Refresh and the Smart Dual steps give
 * each setting up to three attempts. The low-level Get and Set methods hook a one-shot handler
 * onto a uiccInfoPrt completion event, await the request and return what that handler stored,
 * while a shared 15-second ThreadPoolTimer can reset a pending answer through tpTimeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Windows.System.Threading;
using Microsoft.Phone.Controls;

using SettingsPortingLib;
using NetworkPlusCellularPRT;
namespace NetworkSetting
{
    /// <summary>
    /// Holds no lock: the IsRefreshing and IsSaving flags are the only guard against overlapping
    /// operations, and only UpdateSetting checks them before starting.
    /// </summary>
    class DualNetworkManager
    {
        // Events
        #region Events
        public event EventHandler DualNetworkBusy;
        /// <summary>
        /// Raised by Refresh after every setting in its list has been tried, and by UpdateSetting
        /// only when IsRefreshing is false at its end; DualNetworkBusy is the matching start signal
        /// both methods raise.
        /// </summary>
        public event EventHandler DualNetworkDone;
        /// <summary>
        /// Raised at the very start of SmartDualHandler, before OEM re-initialization, so it can be
        /// followed by OemCanInitializationFailed instead of SmartDualDone.
        /// </summary>
        public event EventHandler SmartDualStarted;
        /// <summary>
        /// Raised by SmartDualPreparation when its list is not empty, and by SmartDualRemover when
        /// it runs outside turn-off mode.
        /// </summary>
        public event EventHandler SmartDualPreparing;
        /// <summary>
        /// Raised by SmartDualSetting, and by SmartDualRemover in turn-off mode, where removal is
        /// the step that actually changes the settings.
        /// </summary>
        public event EventHandler AddingSmartDualSetting;
        /// <summary>
        /// Raised once SmartDualHandler has saved the states; not raised when OEM re-initialization
        /// fails.
        /// </summary>
        public event EventHandler SmartDualDone;
        /// <summary>
        /// Raised by UpdateSetting when the write failed while the data SIM is on LTE, cellular
        /// settings are available and VoLTE is off.
        /// </summary>
        public event EventHandler SettingNetworkErrorin4G;
        /// <summary>
        /// Raised by Refresh when any listed read failed under the same LTE and no-VoLTE condition,
        /// and by UpdateSetting when the write succeeded but the read-back returned null.
        /// </summary>
        public event EventHandler ReadingNetworkErrorin4G;
        /// <summary>
        /// Carries the SettingOperation, Refresh or SmartDual, whose ReInitializeOemCan call
        /// returned a nonzero value.
        /// </summary>
        public event InitializationFailedHandler OemCanInitializationFailed;
        /// <summary>
        /// Raised once per attempt in Refresh, before that attempt's timer starts, with a null
        /// value.
        /// </summary>
        public event DualSettingEventHandler DualChecking;
        /// <summary>
        /// Raised by UpdateSetting after re-initialization succeeds, carrying the requested setting
        /// and the value about to be written.
        /// </summary>
        public event DualSettingEventHandler DualSaving;
        /// <summary>
        /// Carries the value read from the network: the status as text for call waiting, and for
        /// forwarding the number or an empty string when forwarding is off.
        /// </summary>
        public event DualSettingEventHandler DualSuccess;
        /// <summary>
        /// Raised with a null value; in Refresh it fires for each failed attempt, so one setting
        /// can report up to three errors before it gives up.
        /// </summary>
        public event DualSettingEventHandler DualNetworkError;
        #endregion
        #region Properties
        /// <summary>
        /// True from the start of a Refresh cycle until it completes or re-initialization fails;
        /// UpdateSetting returns at once while it is set.
        /// </summary>
        public bool IsRefreshing
        {
            set;
            get;
        }

        /// <summary>
        /// Set by UpdateSetting for the length of one write and read-back; a second UpdateSetting
        /// arriving meanwhile is dropped without any event.
        /// </summary>
        public bool IsSaving
        {
            set;
            get;
        }

        /// <summary>
        /// Seconds before a timer from StartNewTimeout fires OnTimeout; 15.0 gives a 15-second
        /// one-shot timer.
        /// </summary>
        double TimeOutTime = 15.0;

        /// <summary>
        /// When one of these is true, Refresh skips the network read for that forwarding reason and
        /// reports an empty answer as success; UpdateSetting and the Smart Dual steps ignore them.
        /// All start false.
        /// </summary>
        public bool IsMinimizedForwardWhenNoAnswerSIM1 { set; get; }
        public bool IsMinimizedForwardWhenBusySIM1 { set; get; }
        public bool IsMinimizedForwardWhenUnreachableSIM1 { set; get; }
        public bool IsMinimizedForwardWhenNoAnswerSIM2 { set; get; }
        public bool IsMinimizedForwardWhenBusySIM2 { set; get; }
        public bool IsMinimizedForwardWhenUnreachableSIM2 { set; get; }

        // these are final states of each setting, if the went good or no
        public bool IsCallWaitingSIM1Succeeded { set; get; }
        /// <summary>
        /// ResetSettingfinalStates sets all ten flags to true, so a setting that is not touched in
        /// a cycle never makes the combined success check fail.
        /// </summary>
        public bool IsForwardAllCallsSIM1Succeeded { set; get; }
        public bool IsForwardWhenNoAnswerSIM1Succeeded { set; get; }
        public bool IsForwardWhenBusySIM1Succeeded { set; get; }
        public bool IsForwardWhenUnreachableSIM1Succeeded { set; get; }

        /// <summary>
        /// SIM2 counterparts; Refresh and UpdateSetting AND all ten flags together to decide
        /// whether the LTE error events fire.
        /// </summary>
        public bool IsCallWaitingSIM2Succeeded { set; get; }
        public bool IsForwardAllCallsSIM2Succeeded { set; get; }
        public bool IsForwardWhenNoAnswerSIM2Succeeded { set; get; }
        public bool IsForwardWhenBusySIM2Succeeded { set; get; }
        public bool IsForwardWhenUnreachableSIM2Succeeded { set; get; }

        /// <summary>
        /// Slot numbers passed to every uiccInfoPrt request: SIM1 settings go to slot 1 and SIM2
        /// settings to slot 2. Both are public writable fields.
        /// </summary>
        public int SlotNo1 = 1;
        public int SlotNo2 = 2;
        #endregion
        /// Constructor 
        #region Constructurs
        public DualNetworkManager()
        {
            // Starts idle with every minimize flag off and every final state true, so the combined
            // success check passes until an operation records a failure.
            App.Log("NetworkManager: Initialize");
            IsRefreshing = false;
            IsSaving = false;
            
            IsMinimizedForwardWhenNoAnswerSIM1 = false;
            IsMinimizedForwardWhenBusySIM1 = false;
            IsMinimizedForwardWhenUnreachableSIM1 = false;

            IsMinimizedForwardWhenNoAnswerSIM2 = false;
            IsMinimizedForwardWhenBusySIM2 = false;
            IsMinimizedForwardWhenUnreachableSIM2 = false;

            ResetSettingfinalStates();         
        }

        #endregion
        /// SmartDulaSetting Functions

        #region Refresh Function and its support funtions
        public async void Refresh(List<DualSettingKind> settings)
        {
            // Final states return to true first, so only settings in this list can flip the
            // combined result at the end. As an async void method, Refresh returns to its caller
            // at its first await, and the caller learns the outcome only through events.
            ResetSettingfinalStates();
            App.Log("NetworkManager/Refresh: Cycle started");
            emit(DualNetworkBusy);

            IsRefreshing = true;

            string result = null;
            int reinitializationResult = 0;
            // ReInitializeOemCan runs only when the view model flags it; any nonzero return skips
            // all reads and raises OemCanInitializationFailed instead. When no re-initialization
            // is needed the result stays 0 and the cycle proceeds.
            if(App.gViewModel.CallSettingsPageData.OemCanNeedsReinitialization == true)
            {
                reinitializationResult = await App.uiccInfoPrt.ReInitializeOemCan();
            }

            if (reinitializationResult == 0)
            {
                // first: block DataSIMMode
                App.gViewModel.CallSettingsPageData.OemCanNeedsReinitialization = false;
                
                // The data SIM connection mode is cached here so the end of the cycle can test for
                // LTE without another request.
                App.gViewModel.CallSettingsPageData.DataSIMMode = await App.uiccInfoPrt.GetDataSIMConnectionSpeed();

                // Settings are read one after another in list order; each gets up to three
                // attempts, and a non-null answer ends its loop early.
                foreach (var setting in settings)
                {
                    // Example: attempt 0 returns null, so the setting is marked failed,
                    // DualNetworkError fires and the loop waits 3 s; attempt 1 returns "1", so the
                    // state is overwritten with true and DualSuccess fires. The last attempt made
                    // decides the final state.
                    for (int attempt = 0; attempt < 3; attempt++)
                    {
                        if (DualChecking != null)
                            DualChecking(this, new DualSettingEventArgs(setting, null));

                        // activate internal timeout timer
                        timeout = StartNewTimeout();
                        // A minimized setting is not read, and this empty answer counts as read.
                        result = string.Empty;

                        // Each case passes the fresh timer and the slot for its SIM; call-waiting
                        // reads return the status text, forwarding reads a number or an empty
                        // string, and both return null on failure.
                        switch (setting)
                        {
                            case DualSettingKind.CallWaitingSIM1:
                                {
                                    App.Log("NetworkManager/Refresh: Checking CallWaiting");
                                    result = await GetCallWaiting(timeout, SlotNo1);
                                    break;
                                }

                            case DualSettingKind.ForwardAllCallsSIM1:
                                {
                                    App.Log("NetworkManager/Refresh: Checking ForwardAllCalls");
                                    result = await GetCallForwarding(RilCallForwardingReason.All, timeout, SlotNo1);
                                    break;

                                }

                            case DualSettingKind.ForwardWhenNoAnswerSIM1:
                                {
                                    // A minimized forwarding setting is not read from the network
                                    // in this cycle; it reports the empty answer.
                                    if (IsMinimizedForwardWhenNoAnswerSIM1)
                                    {
                                        break;
                                    }
                                    App.Log("NetworkManager/Refresh: Checking ForwardWhenNoAnswer");
                                    result = await GetCallForwarding(RilCallForwardingReason.NoReply, timeout, SlotNo1);
                                    break;

                                }

                            case DualSettingKind.ForwardWhenBusySIM1:
                                {
                                    if (IsMinimizedForwardWhenBusySIM1)
                                    {
                                        break;
                                    }
                                    App.Log("NetworkManager/Refresh: Checking ForwardWhenBusy");
                                    result = await GetCallForwarding(RilCallForwardingReason.Busy, timeout, SlotNo1);
                                    break;

                                }

                            case DualSettingKind.ForwardWhenUnreachableSIM1:
                                {
                                    if (IsMinimizedForwardWhenUnreachableSIM1)
                                    {
                                        break;
                                    }
                                    App.Log("NetworkManager/Refresh: Checking ForwardWhenUnreachable");
                                    result = await GetCallForwarding(RilCallForwardingReason.NotReachable, timeout, SlotNo1);
                                    break;

                                }

                            case DualSettingKind.CallWaitingSIM2:
                                {
                                    App.Log("NetworkManager/Refresh: Checking CallWaiting");
                                    result = await GetCallWaiting(timeout, SlotNo2);
                                    break;
                                }

                            case DualSettingKind.ForwardAllCallsSIM2:
                                {
                                    App.Log("NetworkManager/Refresh: Checking ForwardAllCalls");
                                    result = await GetCallForwarding(RilCallForwardingReason.All, timeout, SlotNo2);
                                    break;

                                }

                            case DualSettingKind.ForwardWhenNoAnswerSIM2:
                                {
                                    if (IsMinimizedForwardWhenNoAnswerSIM2)
                                    {
                                        break;
                                    }
                                    App.Log("NetworkManager/Refresh: Checking ForwardWhenNoAnswer");
                                    result = await GetCallForwarding(RilCallForwardingReason.NoReply, timeout, SlotNo2);
                                    break;

                                }

                            case DualSettingKind.ForwardWhenBusySIM2:
                                {
                                    if (IsMinimizedForwardWhenBusySIM2)
                                    {
                                        break;
                                    }
                                    App.Log("NetworkManager/Refresh: Checking ForwardWhenBusy");
                                    result = await GetCallForwarding(RilCallForwardingReason.Busy, timeout, SlotNo2);
                                    break;

                                }

                            case DualSettingKind.ForwardWhenUnreachableSIM2:
                                {
                                    if (IsMinimizedForwardWhenUnreachableSIM2)
                                    {
                                        break;
                                    }
                                    App.Log("NetworkManager/Refresh: Checking ForwardWhenUnreachable");
                                    result = await GetCallForwarding(RilCallForwardingReason.NotReachable, timeout, SlotNo2);
                                    break;

                                }

                            // An unknown kind stops the timer and throws, which ends the whole
                            // cycle; because the method is async void, the exception does not
                            // reach the caller.
                            default:
                                {
                                    timeout.Cancel();
                                    throw new ArgumentException("Unknown setting");
                                }
                        }
                        // The timer is cancelled as soon as the answer is back, so it cannot reset
                        // a later request's result through tpTimeout.
                        timeout.Cancel();

                        // Null is the only failure value; an empty string, from forwarding being
                        // off or a minimized setting, counts as success.
                        if (result != null)
                        {
                            App.Log("NetworkManager/Refresh: Success");
                            RegisterSettingFinalState(setting, true);
                            emit(DualSuccess, setting, result);
                            break;
                        }
                        else
                        {
                            // The 3-second pause also follows the third failed attempt, before the
                            // next setting in the list starts.
                            App.Log("NetworkManager/Refresh: NetworkError, waiting 3 secs");
                            RegisterSettingFinalState(setting, false);
                            emit(DualNetworkError, setting, result);

                            // dont bother the network: have a pause
                            await Task.Delay(3000);
                        }
                    }
                }

                App.Log("NetworkManager/Refresh: Cycle Done");
                IsRefreshing = false;
                // Settings not in the list are still true from the reset, so Success is false only
                // when a listed setting's last attempt failed.
                bool Success = IsCallWaitingSIM1Succeeded && IsForwardAllCallsSIM1Succeeded &&
                               IsForwardWhenNoAnswerSIM1Succeeded && IsForwardWhenBusySIM1Succeeded && 
                               IsForwardWhenUnreachableSIM1Succeeded && IsCallWaitingSIM2Succeeded &&
                               IsForwardAllCallsSIM2Succeeded && IsForwardWhenBusySIM2Succeeded &&
                               IsForwardWhenNoAnswerSIM2Succeeded && IsForwardWhenUnreachableSIM2Succeeded;
                // DualNetworkDone fires before the LTE check, so listeners see the cycle end
                // before any 4G error event.
                emit(DualNetworkDone);
                // Check to see if we have 4G data mode and VoLte is not here..
                if (!Success && App.gViewModel.CallSettingsPageData.DataSIMMode == NetMode.RIL_NM_E_MODE_NETWORK_LTE && App.gViewModel.CallSettingsPageData.CellularSettingsAvailable && !App.gViewModel.CallSettingsPageData.IsVolteEnabled)
                {
                    // The 4G read error is raised only when the cycle had a failure and the data
                    // SIM is on LTE with cellular settings available and VoLTE off.
                    emit(ReadingNetworkErrorin4G);
                }
            }
            else
            {
                // On failed re-initialization no setting is read and DualNetworkDone is not
                // raised; OemCanNeedsReinitialization stays set, so the next operation tries
                // again.
                IsRefreshing = false;
                emit(OemCanInitializationFailed, SettingOperation.Refresh);

            }

        }

#endregion

        #region Following methods are the complement of "Refresh" methods

        /// This function resets all the setting final state status.
        /// It should be called at the very first when the open the page and at satrt of refresh.
        private void ResetSettingfinalStates()
        {
            // Every flag is set to true, not false: a flag turns false only when
            // RegisterSettingFinalState or UpdateSetting records a failure.
            IsCallWaitingSIM1Succeeded = true;
            IsForwardAllCallsSIM1Succeeded = true;
            IsForwardWhenNoAnswerSIM1Succeeded = true;
            IsForwardWhenBusySIM1Succeeded = true;
            IsForwardWhenUnreachableSIM1Succeeded = true;

            IsCallWaitingSIM2Succeeded = true;
            IsForwardAllCallsSIM2Succeeded = true;
            IsForwardWhenNoAnswerSIM2Succeeded = true;
            IsForwardWhenBusySIM2Succeeded = true;
            IsForwardWhenUnreachableSIM2Succeeded = true;
        }

        /// This function registers the final result for one setting.
        /// It is called every time when a getting or update setting function is re turned
        private void RegisterSettingFinalState( DualSettingKind setting, bool state)
        {
            // Maps each of the ten setting kinds to its flag; a value outside those ten changes
            // nothing.
            switch (setting)
            {
                    // SIM1
                case DualSettingKind.CallWaitingSIM1:
                    {
                        IsCallWaitingSIM1Succeeded = state;
                        break;
                    }

                case DualSettingKind.ForwardAllCallsSIM1:
                    {
                        IsForwardAllCallsSIM1Succeeded = state;
                        break;
                    }

                case DualSettingKind.ForwardWhenNoAnswerSIM1:
                    {
                        IsForwardWhenNoAnswerSIM1Succeeded = state;
                        break;
                    }

                case DualSettingKind.ForwardWhenBusySIM1:
                    {
                        IsForwardWhenBusySIM1Succeeded = state;
                        break;
                    }

                case DualSettingKind.ForwardWhenUnreachableSIM1:
                    {
                        IsForwardWhenUnreachableSIM1Succeeded = state;
                        break;
                    }
                    // SIM2
                case DualSettingKind.CallWaitingSIM2:
                    {
                        IsCallWaitingSIM2Succeeded = state;
                        break;
                    }

                case DualSettingKind.ForwardAllCallsSIM2:
                    {
                        IsForwardAllCallsSIM2Succeeded = state;
                        break;
                    }

                case DualSettingKind.ForwardWhenNoAnswerSIM2:
                    {
                        IsForwardWhenNoAnswerSIM2Succeeded = state;
                        break;
                    }

                case DualSettingKind.ForwardWhenBusySIM2:
                    {
                        IsForwardWhenBusySIM2Succeeded = state;
                        break;
                    }

                case DualSettingKind.ForwardWhenUnreachableSIM2:
                    {
                        IsForwardWhenUnreachableSIM2Succeeded = state;
                        break;
                    }
            }
        }

        
        /// <summary>
        /// Clears Smart Dual view-model state before a new run: the six status fields become
        /// SettingUnspecified, the stored unreachable numbers empty, the three step flags true and
        /// the failed count 0. The step flags start true so a step with nothing to do does not
        /// count as failed.
        /// </summary>
        public void ResetStates()
        {
            App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = SmartDualCallSettingState.SettingUnspecified;
            App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = SmartDualCallSettingState.SettingUnspecified;
            App.gViewModel.CallSettingsPageData.CFUnconditionalSIM1SDStatus = SmartDualCallSettingState.SettingUnspecified;
            App.gViewModel.CallSettingsPageData.CFUnconditionalSIM2SDStatus = SmartDualCallSettingState.SettingUnspecified;
            App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = SmartDualCallSettingState.SettingUnspecified;
            App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = SmartDualCallSettingState.SettingUnspecified;
            App.gViewModel.CallSettingsPageData.CFUnreachableNumber1 = "";
            App.gViewModel.CallSettingsPageData.CFUnreachableNumber2 = "";
            App.gViewModel.CallSettingsPageData.SmartDualPreperationSucceeded = true;
            App.gViewModel.CallSettingsPageData.SmartDualRemovalSucceeded = true;
            App.gViewModel.CallSettingsPageData.SmartDualSettingSucceeded = true;
            App.gViewModel.CallSettingsPageData.NoOfSmartDualFailedSettings = 0;
            App.gViewModel.CallSettingsPageData.SmartDualDialog4Gtext = false;

        }


        /// <summary>
        /// Runs the Smart Dual steps in a fixed order: clear unconditional forwarding, remove
        /// settings, add settings. Both later steps check SmartDualPreperationSucceeded, so a
        /// failed preparation skips them and they report 0 failures. Being async void, the caller
        /// learns the outcome only through events.
        /// </summary>
        public async void SmartDualHandler(List<DualSettingKind> PrepSettings, List<DualSettingKind> RemovableSettings, List<DualSettingKind> AddedSettings)
        {
            App.Log("NetworkManager/SmartDualHandler");
            ResetStates();
            bool toTurnOff = false;
            // With nothing to prepare and nothing to add, the run counts as turning Smart Dual
            // off, and the removable list is the one counted and reported. Example: Prep 0,
            // Removable 4, Added 0 gives NoOfSmartDualSettings 4.
            if (PrepSettings.Count == 0 && AddedSettings.Count == 0) // to turn off SD
            {
                toTurnOff = true;
            }
            emit(SmartDualStarted);
            int reinitializationResult = 0;
            if (App.gViewModel.CallSettingsPageData.OemCanNeedsReinitialization == true)
            {
                reinitializationResult = await App.uiccInfoPrt.ReInitializeOemCan();
            }
            if (reinitializationResult == 0)
            {

                App.gViewModel.CallSettingsPageData.DataSIMMode = await App.uiccInfoPrt.GetDataSIMConnectionSpeed();

                App.gViewModel.CallSettingsPageData.OemCanNeedsReinitialization = false;
                if (toTurnOff)
                {
                    App.gViewModel.CallSettingsPageData.NoOfSmartDualSettings = RemovableSettings.Count;

                }
                else
                {
                    App.gViewModel.CallSettingsPageData.NoOfSmartDualSettings = AddedSettings.Count;
                }

                // The steps are awaited one after another, so their requests never overlap; each
                // starts its own timers through the shared timeout field.
                await SmartDualPreparation(PrepSettings);
                int numberOfFailedRemovableSettings = await SmartDualRemover(RemovableSettings, toTurnOff);

                int numberOfFailedAddedSettings = await SmartDualSetting(AddedSettings);


                // Only the step that matches the mode sets the reported failure count. Example:
                // turning on with 3 added settings where one fails all attempts gives
                // NoOfSmartDualFailedSettings 1, whatever the removal step returned.
                if (toTurnOff)
                {
                    App.gViewModel.CallSettingsPageData.NoOfSmartDualFailedSettings = numberOfFailedRemovableSettings;
                }
                else
                {
                    App.gViewModel.CallSettingsPageData.NoOfSmartDualFailedSettings = numberOfFailedAddedSettings;
                }

                // Save the states to phone isolate storage.
                App.gViewModel.SaveSmartDualSettingStatesInIS();

                emit(SmartDualDone);
                

                App.Log("DualNetworkManager/SmartDualHandler: Done");
            }

            else
            {
                // On failed re-initialization the three steps are skipped, nothing is saved and
                // SmartDualDone is not raised.
                emit(OemCanInitializationFailed, SettingOperation.SmartDual);

            }

        }

        /// <summary>
        /// Makes sure unconditional forwarding is off on the slots named in the list; only
        /// ForwardAllCallsSIM1 and ForwardAllCallsSIM2 trigger requests. It reads the current state
        /// and sends a clear request when the read failed or a number is set; if the read shows
        /// forwarding already off, nothing is written. The outcome is also stored in
        /// SmartDualPreperationSucceeded, which the later steps check.
        /// </summary>
        public async Task<bool> SmartDualPreparation(List<DualSettingKind> settings)
        {
            App.Log("DualNetworkManager/SmartDualRemover: Cycle started");
            // succeeded is shared across the whole list and is reassigned only when a clear
            // request is sent, so a setting whose read shows forwarding off keeps the value left
            // by the setting before it.
            bool succeeded = true;
            string ucfSIM1 = null;
            string ucfSIM2 = null;
            List<DualSettingKind> failedSettings = new List<DualSettingKind>();

            if (settings.Count > 0)
            {
                emit(SmartDualPreparing);

                foreach (var setting in settings)
                {
                    for (int attempt = 0; attempt < 3; attempt++)
                    {
                        timeout = StartNewTimeout();

                        if (setting == DualSettingKind.ForwardAllCallsSIM1)
                        {
                            App.Log("DualNetworkManager/SmartDualPreparation: Checking the UCF SIM1");
                            ucfSIM1 = await GetCallForwarding(RilCallForwardingReason.All, timeout, SlotNo1);
                            // null means the read failed and a non-empty string means a number is
                            // set; both lead to clearing with an empty value, which
                            // SetCallForwarding turns into disable-and-remove for the All reason.
                            if (ucfSIM1 == null || !String.IsNullOrEmpty(ucfSIM1))
                            {
                                App.Log("DualNetworkManager/SmartDualPreparation SIM1: failed to read or the UCF is ON. Trying to remove anyway");
                                succeeded = await SetCallForwarding(RilCallForwardingReason.All, string.Empty, timeout, SlotNo1);
                            }
                        }
                        else if (setting == DualSettingKind.ForwardAllCallsSIM2)
                        {
                            App.Log("DualNetworkManager/SmartDualPreparation: Checking the UCF SIM2");
                            ucfSIM2 = await GetCallForwarding(RilCallForwardingReason.All, timeout, SlotNo2);
                            if (ucfSIM2 == null || !String.IsNullOrEmpty(ucfSIM2))
                            {
                                App.Log("DualNetworkManager/SmartDualPreparation SIM2: failed to read or the UCF is ON. Trying to remove anyway");
                                succeeded = await SetCallForwarding(RilCallForwardingReason.All, string.Empty, timeout, SlotNo2);
                            }
                        }

                        timeout.Cancel();

                        if (succeeded)
                        {
                            App.Log("Preperation was successfull");
                            break;
                        }
                        App.Log("Preperation was unsuccessfull");
                    }

                    // A setting still failing after three attempts is collected; any entry in this
                    // list marks the whole preparation as failed.
                    if (!succeeded)
                    {
                        failedSettings.Add(setting);
                    }
                }

                if (failedSettings.Count > 0)
                {
                    App.gViewModel.CallSettingsPageData.SmartDualPreperationSucceeded = false;
                }
                else
                {
                    App.gViewModel.CallSettingsPageData.SmartDualPreperationSucceeded = true;
                }
            }

            App.Log("DualNetworkManager/SmartDualPreparation: Done");
            // With an empty list the flag keeps its earlier value, which is true after
            // ResetStates.
            return App.gViewModel.CallSettingsPageData.SmartDualPreperationSucceeded;
        }

        /// SmartDualRemover. Settings contains the removable settings part of out Smart Dual Algorithm

        public async Task<int> SmartDualRemover(List<DualSettingKind> settings, bool toOffMode)
        {
            // Turns call waiting off and clears unreachable forwarding for the listed kinds,
            // updating each status field after every attempt. Returns how many settings failed all
            // three attempts, or 0 without any request when preparation failed or the list is
            // empty.
            App.Log("DualNetworkManager/SmartDualRemover: Cycle started");
            bool succeeded = true;
            List<DualSettingKind> failedSettings = new List<DualSettingKind>();

            if (App.gViewModel.CallSettingsPageData.SmartDualPreperationSucceeded && settings.Count() > 0)
            {
                // In turn-off mode removal is the main change, so it reports through
                // AddingSmartDualSetting; otherwise it shows as part of preparing.
                if (toOffMode)
                {
                    emit(AddingSmartDualSetting);
                }
                else
                {
                    emit(SmartDualPreparing);
                }

                foreach (var setting in settings)
                {
                    for (int attempt = 0; attempt < 3; attempt++)
                    {
                        timeout = StartNewTimeout();

                        // Each case writes SettingOff on success and SettingFailed on failure; a
                        // failed status makes CheckFinalStatusOfSettings skip that setting's
                        // read-back.
                        switch (setting)
                        {
                            case DualSettingKind.CallWaitingSIM1:
                                {
                                    App.Log("DualNetworkManager/SmartDualRemover: Remove CallWaiting SIM1");
                                    succeeded = await SetCallWaiting("0", timeout, SlotNo1);
                                    if (succeeded)
                                        App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = SmartDualCallSettingState.SettingOff;
                                    else
                                        App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = SmartDualCallSettingState.SettingFailed;
                                    break;
                                }

                            case DualSettingKind.ForwardWhenUnreachableSIM1:
                                {
                                    App.Log("DualNetworkManager/SmartDualRemover: Remove ForwardWhenUnreachable SIM1");
                                    succeeded = await SetCallForwarding(RilCallForwardingReason.NotReachable, string.Empty, timeout, SlotNo1);
                                    if (succeeded)
                                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = SmartDualCallSettingState.SettingOff;
                                    else
                                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = SmartDualCallSettingState.SettingFailed;
                                    break;
                                }

                            case DualSettingKind.CallWaitingSIM2:
                                {
                                    App.Log("DualNetworkManager/SmartDualRemover: Remove CallWaiting SIM2");
                                    succeeded = await SetCallWaiting("0", timeout, SlotNo2);
                                    if (succeeded)
                                        App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = SmartDualCallSettingState.SettingOff;
                                    else
                                        App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = SmartDualCallSettingState.SettingFailed;
                                    break;
                                }

                            case DualSettingKind.ForwardWhenUnreachableSIM2:
                                {
                                    App.Log("DualNetworkManager/SmartDualRemover: Remove ForwardWhenUnreachable SIM2");
                                    succeeded = await SetCallForwarding(RilCallForwardingReason.NotReachable, string.Empty, timeout, SlotNo2);
                                    if (succeeded)
                                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = SmartDualCallSettingState.SettingOff;
                                    else
                                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = SmartDualCallSettingState.SettingFailed;
                                    break;
                                }

                            // A kind with no case sends nothing, and succeeded keeps its earlier
                            // value, which decides whether the loop repeats for it.
                            default:
                                {
                                    timeout.Cancel();
                                    App.Log("No matching setting");
                                    break;
                                }
                        }

                        timeout.Cancel();

                        if (succeeded)
                        {
                            App.Log("Removal was successfull");
                            break;
                        }
                        App.Log("Removal was unsuccessfull try again ( only for 3 times)");
                    }

                    if (!succeeded)
                    {
                        failedSettings.Add(setting);
                    }
                }

                if (failedSettings.Count > 0)
                {
                    App.gViewModel.CallSettingsPageData.SmartDualRemovalSucceeded = false;
                }
                else
                {
                    App.gViewModel.CallSettingsPageData.SmartDualRemovalSucceeded = true;
                }

                // Only turn-off mode reads the settings back here; when turning on,
                // SmartDualSetting does the read-back after adding.
                if (toOffMode)
                {
                    await CheckFinalStatusOfSettings(false);
                }

                App.Log("DualNetworkManager/SmartDualRemover: Done");
            }

            return failedSettings.Count;
        }

        /// SmartDualSetting. Settings contains the added settings part of out Smart Dual Algorithm

        public async Task<int> SmartDualSetting(List<DualSettingKind> settings)
        {
            // Turns call waiting on and sets unreachable forwarding for the listed kinds, then
            // reads back all four Smart Dual settings. Returns the number of settings that failed
            // all three attempts, or 0 when preparation failed or the list is empty.
            bool succeeded = true;
            List<DualSettingKind> failedSettings = new List<DualSettingKind>();

            if (App.gViewModel.CallSettingsPageData.SmartDualPreperationSucceeded && settings.Count > 0)
            {
                emit(AddingSmartDualSetting);

                foreach (var setting in settings)
                {
                    for (int attempt = 0; attempt < 3; attempt++)
                    {
                        timeout = StartNewTimeout();

                        switch (setting)
                        {
                            case DualSettingKind.CallWaitingSIM1:
                                {
                                    App.Log("NetworkManager/SmartDualSetting: turn CallWaiting on on SIM1");
                                    // The value "1" makes SetCallWaiting enable waiting; any other
                                    // string would disable it.
                                    succeeded = await SetCallWaiting("1", timeout, SlotNo1);
                                    if (succeeded)
                                        App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = SmartDualCallSettingState.SettingOn;
                                    else
                                        App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = SmartDualCallSettingState.SettingFailed;
                                    break;
                                }

                            case DualSettingKind.ForwardWhenUnreachableSIM1:
                                {
                                    App.Log("NetworkManager/SmartDualSetting: Forward in case unreachable to SIM1");
                                    // Unreachable forwarding crosses the slots: SIM1 forwards to
                                    // Uicc2Number here, and SIM2 below forwards to Uicc1Number.
                                    succeeded = await SetCallForwarding(RilCallForwardingReason.NotReachable, App.gViewModel.CallSettingsPageData.Uicc2Number, timeout, SlotNo1);
                                    if (succeeded)
                                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = SmartDualCallSettingState.SettingOn;
                                    else
                                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = SmartDualCallSettingState.SettingFailed;
                                    break;
                                }

                            case DualSettingKind.CallWaitingSIM2:
                                {
                                    App.Log("NetworkManager/SmartDualSetting: turn CallWaiting on on SIM2");
                                    succeeded = await SetCallWaiting("1", timeout, SlotNo2);
                                    if (succeeded)
                                        App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = SmartDualCallSettingState.SettingOn;
                                    else
                                        App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = SmartDualCallSettingState.SettingFailed;
                                    break;
                                }

                            case DualSettingKind.ForwardWhenUnreachableSIM2:
                                {
                                    App.Log("NetworkManager/SmartDualSetting: Forward in case unreachable to SIM2");
                                    succeeded = await SetCallForwarding(RilCallForwardingReason.NotReachable, App.gViewModel.CallSettingsPageData.Uicc1Number, timeout, SlotNo2);
                                    if (succeeded)
                                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = SmartDualCallSettingState.SettingOn;
                                    else
                                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = SmartDualCallSettingState.SettingFailed;
                                    break;
                                }

                            default:
                                {
                                    timeout.Cancel();
                                    break;
                                }
                        }

                        timeout.Cancel();

                        if (succeeded)
                        {
                            App.Log("Setting was successfull");
                            break;
                        }
                        App.Log("Setting was unsuccessfull");
                    }

                    if (!succeeded)
                    {
                        failedSettings.Add(setting);
                    }
                }

                if (failedSettings.Count > 0)
                {
                    App.gViewModel.CallSettingsPageData.SmartDualSettingSucceeded = false;
                }
                else
                {
                    App.gViewModel.CallSettingsPageData.SmartDualSettingSucceeded = true;
                }

                // The read-back runs in setting mode, so a setting that cannot be read is marked
                // SettingOnNotVerified.
                await CheckFinalStatusOfSettings(true);
            }

            return failedSettings.Count;
        }

        /// <summary>
        /// Reads back the four Smart Dual settings and maps each answer to a status: null becomes
        /// the NotVerified form of the intended state, call waiting "1" becomes SettingOn and other
        /// text SettingOff, and a forwarding number becomes SettingOn while an empty one becomes
        /// SettingOff. Settings whose status is SettingFailed are not read.
        /// </summary>
        public async Task<bool> CheckFinalStatusOfSettings(bool IsSetting)
        {
            bool finalStatus = true;
            List<DualSettingKind> settingsToCheck = new List<DualSettingKind>();
            settingsToCheck.Add(DualSettingKind.CallWaitingSIM1);
            settingsToCheck.Add(DualSettingKind.ForwardWhenUnreachableSIM1);
            settingsToCheck.Add(DualSettingKind.CallWaitingSIM2);
            settingsToCheck.Add(DualSettingKind.ForwardWhenUnreachableSIM2);

            foreach (var setting in settingsToCheck)
            {
                // Statuses left at SettingUnspecified are read too, so a run that touched one
                // setting still refreshes all four. Example: after enabling only CallWaitingSIM1,
                // the other three are read and end as On, Off or NotVerified.
                if (setting == DualSettingKind.CallWaitingSIM1 && App.gViewModel.CallSettingsPageData.CWSIM1SDStatus != SmartDualCallSettingState.SettingFailed)
                {
                    // These reads pass the timeout field without starting a new timer; the caller
                    // cancelled its last timer just before, so no abort fires during them.
                    string callWaitingSIM1 = await GetCallWaiting(timeout, SlotNo1);
                    if (callWaitingSIM1 == null)
                    {
                        if (IsSetting)
                            App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = SmartDualCallSettingState.SettingOnNotVerified;
                        else
                            App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = SmartDualCallSettingState.SettingOffNotVerified;
                    }
                    else if (callWaitingSIM1.Equals("1"))
                    {
                        App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = SmartDualCallSettingState.SettingOn;
                    }
                    else
                    {
                        App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = SmartDualCallSettingState.SettingOff;
                    }
                }
                else if (setting == DualSettingKind.ForwardWhenUnreachableSIM1 && App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus != SmartDualCallSettingState.SettingFailed)
                {
                    // The read number is stored in the view model even when it is null, so
                    // CFUnreachableNumber1 also shows that the read failed.
                    App.gViewModel.CallSettingsPageData.CFUnreachableNumber1 = await GetCallForwarding(RilCallForwardingReason.NotReachable, timeout, SlotNo1);
                    if (App.gViewModel.CallSettingsPageData.CFUnreachableNumber1 == null)
                    {
                        if (IsSetting)
                            App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = SmartDualCallSettingState.SettingOnNotVerified;
                        else
                            App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = SmartDualCallSettingState.SettingOffNotVerified;
                    }
                    else if (String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.CFUnreachableNumber1))
                    {
                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = SmartDualCallSettingState.SettingOff;
                    }
                    else
                    {
                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = SmartDualCallSettingState.SettingOn;
                    }
                }
                else if (setting == DualSettingKind.CallWaitingSIM2 && App.gViewModel.CallSettingsPageData.CWSIM2SDStatus != SmartDualCallSettingState.SettingFailed)
                {
                    string callWaitingSIM2 = await GetCallWaiting(timeout, SlotNo2);
                    if (callWaitingSIM2 == null)
                    {
                        if (IsSetting)
                            App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = SmartDualCallSettingState.SettingOnNotVerified;
                        else
                            App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = SmartDualCallSettingState.SettingOffNotVerified;
                    }
                    else if (callWaitingSIM2.Equals("1"))
                    {
                        App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = SmartDualCallSettingState.SettingOn;
                    }
                    else
                    {
                        App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = SmartDualCallSettingState.SettingOff;
                    }
                }
                else if (setting == DualSettingKind.ForwardWhenUnreachableSIM2 && App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus != SmartDualCallSettingState.SettingFailed)
                {
                    App.gViewModel.CallSettingsPageData.CFUnreachableNumber2 = await GetCallForwarding(RilCallForwardingReason.NotReachable, timeout, SlotNo2);
                    if (App.gViewModel.CallSettingsPageData.CFUnreachableNumber2 == null)
                    {
                        if (IsSetting)
                            App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = SmartDualCallSettingState.SettingOnNotVerified;
                        else
                            App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = SmartDualCallSettingState.SettingOffNotVerified;
                    }
                    else if (String.IsNullOrEmpty(App.gViewModel.CallSettingsPageData.CFUnreachableNumber2))
                    {
                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = SmartDualCallSettingState.SettingOff;
                    }
                    else
                    {
                        App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = SmartDualCallSettingState.SettingOn;
                    }
                }
            }

            return finalStatus;
        }
#endregion

#region UpdateSetting methods and its support methods
        /// <summary>
        /// Writes one setting and reads it back; it takes a sender and DualSettingEventArgs so it
        /// can serve as an event handler. Final states are reset before the busy check, and a call
        /// arriving while a refresh or save runs returns without raising any event.
        /// </summary>
        public async void UpdateSetting(object sender, DualSettingEventArgs e)
        {
            ResetSettingfinalStates();
            App.Log("NetworkManager/UpdateSetting: Cycle started");

            if (IsRefreshing || IsSaving)
            {
                return;
            }
            else
            {
                emit(DualNetworkBusy);
                IsSaving = true;

                // checkFinalStatus turns false only when the read-back fails; it later separates a
                // read error from a write error for the LTE events.
                bool checkFinalStatus = true;
                int reinitializationResult = 0;
                if (App.gViewModel.CallSettingsPageData.OemCanNeedsReinitialization == true)
                {
                    reinitializationResult = await App.uiccInfoPrt.ReInitializeOemCan();
                }
                if (reinitializationResult == 0)
                {
                    // first: block DataSIMMode
                    App.gViewModel.CallSettingsPageData.DataSIMMode = await App.uiccInfoPrt.GetDataSIMConnectionSpeed();
                    App.gViewModel.CallSettingsPageData.OemCanNeedsReinitialization = false;
                    if (DualSaving != null)
                    {
                        DualSaving(this, new DualSettingEventArgs(e.DualSetting, e.DualSettingValue));
                    }

                    string result = null;

                    timeout = StartNewTimeout();


                    // Each write stores its bool straight into the matching final-state flag, so
                    // at most one flag can be false after this method. For call waiting,
                    // e.DualSettingValue "1" enables it; for forwarding, a blank value removes it
                    // and any other value adds that number.
                    switch (e.DualSetting)
                    {
                            // SIM1
                        case DualSettingKind.CallWaitingSIM1:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update CallWaiting");
                                IsCallWaitingSIM1Succeeded = await SetCallWaiting(e.DualSettingValue, timeout, SlotNo1);
                                break;
                            }

                        case DualSettingKind.ForwardAllCallsSIM1:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update ForwardAllCalls");
                                IsForwardAllCallsSIM1Succeeded = await SetCallForwarding(RilCallForwardingReason.All, e.DualSettingValue, timeout, SlotNo1);
                                break;
                            }

                        case DualSettingKind.ForwardWhenNoAnswerSIM1:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update ForwardWhenNoAnswer");
                                IsForwardWhenNoAnswerSIM1Succeeded = await SetCallForwarding(RilCallForwardingReason.NoReply, e.DualSettingValue, timeout, SlotNo1);
                                break;
                            }

                        case DualSettingKind.ForwardWhenBusySIM1:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update ForwardWhenBusy");
                                IsForwardWhenBusySIM1Succeeded = await SetCallForwarding(RilCallForwardingReason.Busy, e.DualSettingValue, timeout, SlotNo1);
                                break;
                            }

                        case DualSettingKind.ForwardWhenUnreachableSIM1:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update ForwardWhenUnreachable");
                                IsForwardWhenUnreachableSIM1Succeeded = await SetCallForwarding(RilCallForwardingReason.NotReachable, e.DualSettingValue, timeout, SlotNo1);
                                break;
                            }

                            // SIM2
                        case DualSettingKind.CallWaitingSIM2:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update CallWaiting");
                                IsCallWaitingSIM2Succeeded = await SetCallWaiting(e.DualSettingValue, timeout, SlotNo2);
                                break;
                            }

                        case DualSettingKind.ForwardAllCallsSIM2:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update ForwardAllCalls");
                                IsForwardAllCallsSIM2Succeeded = await SetCallForwarding(RilCallForwardingReason.All, e.DualSettingValue, timeout, SlotNo2);
                                break;
                            }

                        case DualSettingKind.ForwardWhenNoAnswerSIM2:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update ForwardWhenNoAnswer");
                                IsForwardWhenNoAnswerSIM2Succeeded = await SetCallForwarding(RilCallForwardingReason.NoReply, e.DualSettingValue, timeout, SlotNo2);
                                break;
                            }

                        case DualSettingKind.ForwardWhenBusySIM2:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update ForwardWhenBusy");
                                IsForwardWhenBusySIM2Succeeded = await SetCallForwarding(RilCallForwardingReason.Busy, e.DualSettingValue, timeout, SlotNo2);
                                break;
                            }

                        case DualSettingKind.ForwardWhenUnreachableSIM2:
                            {
                                App.Log("NetworkManager/UpdateSetting: Update ForwardWhenUnreachable");
                                IsForwardWhenUnreachableSIM2Succeeded = await SetCallForwarding(RilCallForwardingReason.NotReachable, e.DualSettingValue, timeout, SlotNo2);
                                break;
                            }

                        default:
                            {
                                timeout.Cancel();
                                throw new ArgumentException("Unknown setting");
                            }
                    }
                    // A fresh timer covers the read-back, which runs even when the write failed.
                    timeout.Cancel();
                    timeout = StartNewTimeout();
                    switch (e.DualSetting)
                    {
                        case DualSettingKind.CallWaitingSIM1:
                            {
                                App.Log("NetworkManager/UpdateSetting: Checking CallWaiting");
                                result = await GetCallWaiting(timeout, SlotNo1);
                                break;
                            }

                        case DualSettingKind.ForwardAllCallsSIM1:
                            {
                                App.Log("NetworkManager/UpdateSetting: Checking ForwardAllCalls");
                                result = await GetCallForwarding(RilCallForwardingReason.All, timeout, SlotNo1);
                                break;

                            }

                        case DualSettingKind.ForwardWhenNoAnswerSIM1:
                            {
                                App.Log("NetworkManager/UpdateSetting: Checking ForwardWhenNoAnswer");
                                result = await GetCallForwarding(RilCallForwardingReason.NoReply, timeout, SlotNo1);
                                break;

                            }

                        case DualSettingKind.ForwardWhenBusySIM1:
                            {
                                App.Log("NetworkManager/UpdateSetting: Checking ForwardWhenBusy");

                                result = await GetCallForwarding(RilCallForwardingReason.Busy, timeout, SlotNo1);
                                break;

                            }

                        case DualSettingKind.ForwardWhenUnreachableSIM1:
                            {
                                App.Log("NetworkManager: Update ForwardWhenUnreachable");
                                result = await GetCallForwarding(RilCallForwardingReason.NotReachable, timeout, SlotNo1);
                                break;

                            }

                        case DualSettingKind.CallWaitingSIM2:
                            {
                                App.Log("NetworkManager/UpdateSetting: Checking CallWaiting");
                                result = await GetCallWaiting(timeout, SlotNo2);
                                break;
                            }

                        case DualSettingKind.ForwardAllCallsSIM2:
                            {
                                App.Log("NetworkManager/UpdateSetting: Checking ForwardAllCalls");
                                result = await GetCallForwarding(RilCallForwardingReason.All, timeout, SlotNo2);
                                break;

                            }

                        case DualSettingKind.ForwardWhenNoAnswerSIM2:
                            {
                                App.Log("NetworkManager/UpdateSetting: Checking ForwardWhenNoAnswer");
                                result = await GetCallForwarding(RilCallForwardingReason.NoReply, timeout, SlotNo2);
                                break;

                            }

                        case DualSettingKind.ForwardWhenBusySIM2:
                            {
                                App.Log("NetworkManager/UpdateSetting: Checking ForwardWhenBusy");
                                result = await GetCallForwarding(RilCallForwardingReason.Busy, timeout, SlotNo2);
                                break;

                            }

                        case DualSettingKind.ForwardWhenUnreachableSIM2:
                            {
                                App.Log("NetworkManager: Update ForwardWhenUnreachable");
                                result = await GetCallForwarding(RilCallForwardingReason.NotReachable, timeout, SlotNo2);
                                break;

                            }

                        default:
                            {
                                timeout.Cancel();
                                throw new ArgumentException("Unknown setting");
                            }
                    }

                    // cancel the timeout
                    timeout.Cancel();

                    App.Log("NetworkManager/UpdateSetting: Success");
                    // Only the read result decides the event: a successful read reports
                    // DualSuccess even if the write before it failed, carrying the network's
                    // current value.
                    if (result != null)
                    {
                        App.Log("NetworkManager/UpdateSetting: Success");
                        emit(DualSuccess, e.DualSetting, result);
                    }
                    else
                    {
                        checkFinalStatus = false;
                        App.Log("NetworkManager/UpdateSetting: NetworkError");
                        emit(DualNetworkError, e.DualSetting, result);
                    }
                    App.Log("NetworkManager/UpdateSetting: Cycle Done");
                }
                else
                {
                    // When re-initialization fails, nothing is written and the setting controls
                    // are disabled instead of raising OemCanInitializationFailed; all flags stay
                    // true and checkFinalStatus stays true, so no 4G error fires.
                    App.gViewModel.CallSettingsPageData.DCSListPickerEnable = false;
                    App.gViewModel.CallSettingsPageData.SIM1LinkEnabled = false;
                    App.gViewModel.CallSettingsPageData.SIM2LinkEnabled = false;
                }
                // Example: a failed write of ForwardWhenBusySIM2 sets only that flag false, so
                // Success is false and, on LTE without VoLTE, SettingNetworkErrorin4G fires; a
                // good write with a null read-back leaves Success true and checkFinalStatus false,
                // giving ReadingNetworkErrorin4G.
                bool Success = IsCallWaitingSIM1Succeeded && IsCallWaitingSIM2Succeeded && IsForwardAllCallsSIM1Succeeded && IsForwardAllCallsSIM2Succeeded &&
                               IsForwardWhenNoAnswerSIM1Succeeded && IsForwardWhenNoAnswerSIM2Succeeded && IsForwardWhenBusySIM1Succeeded && IsForwardWhenBusySIM2Succeeded &&
                               IsForwardWhenUnreachableSIM1Succeeded && IsForwardWhenUnreachableSIM2Succeeded;

                // Refresh does not check IsSaving, so a refresh may have started during this
                // method's awaits; in that case DualNetworkDone is left to Refresh.
                if (IsRefreshing == false)
                {
                    emit(DualNetworkDone);
                }

                // Check to see if we have 4G data mode and VoLte is not here..
                if (!Success)
                {
                    if (App.gViewModel.CallSettingsPageData.DataSIMMode == NetMode.RIL_NM_E_MODE_NETWORK_LTE && App.gViewModel.CallSettingsPageData.CellularSettingsAvailable && !App.gViewModel.CallSettingsPageData.IsVolteEnabled)
                    {
                        emit(SettingNetworkErrorin4G);
                    }
                }
                else
                {
                    if (!checkFinalStatus && App.gViewModel.CallSettingsPageData.DataSIMMode == NetMode.RIL_NM_E_MODE_NETWORK_LTE && App.gViewModel.CallSettingsPageData.CellularSettingsAvailable && !App.gViewModel.CallSettingsPageData.IsVolteEnabled)
                    {
                           emit(ReadingNetworkErrorin4G);
                    }
                }

                // IsSaving is cleared last, after all events, so an UpdateSetting triggered by a
                // listener during those events is dropped.
                IsSaving = false;
            }
        }

#endregion

#region Timeout methods
        /// <summary>
        /// Cancels the timer in the shared timeout field and returns a new one-shot
        /// ThreadPoolTimer; since every caller stores the result back in timeout, starting a timer
        /// cancels the one before. With TimeOutTime 15.0 the log shows 15 seconds.
        /// </summary>
        private Windows.System.Threading.ThreadPoolTimer StartNewTimeout()
        {
            if (timeout != null)
            {
                timeout.Cancel();
            }

            App.Log(String.Format("NetworkManager:Starting new timeout of {0:##.#} seconds", TimeOutTime));
            return ThreadPoolTimer.CreateTimer(OnTimeout, TimeSpan.FromSeconds(TimeOutTime));
        }

        /// <summary>
        /// Runs on a thread-pool thread when a timer expires and invokes the abort delegates
        /// attached to tpTimeout at that moment.
        /// </summary>
        private void OnTimeout(ThreadPoolTimer timer)
        {
            if (tpTimeout != null)
            {
                tpTimeout(this, new EventArgs());
            }
        }
#endregion
#region Events methods for Done, Busy, Success, Checking and NetworkError

        /// <summary>
        /// Each emit overload takes the event's delegate as a parameter, so the null check and the
        /// call use one snapshot, and raising an event with no subscribers does nothing.
        /// </summary>
        private void emit(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// value defaults to null, which is what DualNetworkError listeners receive.
        /// </summary>
        private void emit(DualSettingEventHandler handler, DualSettingKind setting, string value = null)
        {
            if (handler != null)
            {
                handler(this, new DualSettingEventArgs(setting, value));
            }
        }

        /// <summary>
        /// Wraps the operation whose re-initialization failed in InitializationFailedEventArgs for
        /// the listener.
        /// </summary>
        private void emit(InitializationFailedHandler handler, SettingOperation operation)
        {
            if (handler != null)
            {
                handler(this, new InitializationFailedEventArgs(operation));
            }
        }
#endregion
#region DualSIM methods

/// <summary>
/// timeout is the one timer shared by all operations; tpTimeout is a private delegate chain that
/// OnTimeout invokes, holding the abort delegate of whichever Get or Set call is pending.
/// </summary>
private ThreadPoolTimer timeout;private EventHandler tpTimeout;
/// <summary>
/// Reads call waiting for a slot: it hooks captureResults onto GetCallWaitingSettingsDataReady,
/// awaits the request and returns what the handler stored. A zero result code gives the status as
/// text, for example status 1 gives "1"; a nonzero code, a timer firing, or no answer before the
/// request completes leaves null.
/// </summary>
protected async Task<string> GetCallWaiting(ThreadPoolTimer timeout, int SlotNo)
{
    NetworkCallWaitingEventHandler captureResults = null;
    TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
    string ret_result = null;

    EventHandler abort = null;
    // The abort delegate detaches itself on the first timer tick, and the call detaches it once
    // answered, so a later timer cannot fire it.
    abort = delegate
    {
        tpTimeout -= abort;
        if (!tcs.Task.IsCompleted)
        {
            ret_result = null;
            App.Log("NetworkManager/GetCallWaiting: timeout --> aborted");
        }
    };
    tpTimeout += abort;
    
    captureResults = delegate(string result, int status, string cbSize, int context)
    {
        // The handler detaches itself on its first call, so it records at most one answer;
        // Int32.Parse throws if the result text is not a number.
        App.uiccInfoPrt.GetCallWaitingSettingsDataReady -= captureResults;
        if (!tcs.Task.IsCompleted)
        {
            if (Int32.Parse(result) == 0)
            {
                ret_result = String.Format("{0}", status);
                
            }
            else
            {
                ret_result = null;
            }
            App.Log(String.Format("NetworkManager/GetCallWaiting/captureResults: result:{0}, status:{1}", result, status));
        }
    };
    App.uiccInfoPrt.GetCallWaitingSettingsDataReady += captureResults;
    await App.uiccInfoPrt.GetCallWaitingSettings(SlotNo);
    
    tpTimeout -= abort;
    return ret_result;
}

/// <summary>
/// Enables call waiting when value is "1" and disables it for any other string. Returns true only
/// if SetCallWaitingDone reported result code 0 before the request completed; a timer firing or no
/// answer leaves false.
/// </summary>
protected async Task<bool> SetCallWaiting(string value, ThreadPoolTimer timeout, int SlotNo)
{
    NetworkEventHandler captureResults = null;
    TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
    bool ret_result = false;

    EventHandler abort = null;
    // When the timer expires while the call is pending, abort sets the result back to false and
    // detaches itself, so it runs at most once.
    abort = delegate
    {
        tpTimeout -= abort;
        if (!tcs.Task.IsCompleted)
        {
            ret_result = false ;
            App.Log("NetworkManager/SetCallWaiting: timeout --> aborted");
        }
    };
    tpTimeout += abort;
    
    captureResults = delegate(string result, int reason)
    {
        App.uiccInfoPrt.SetCallWaitingDone-= captureResults;
        if (!tcs.Task.IsCompleted)
        {
            ret_result = Int32.Parse(result) == 0;
            App.Log(String.Format("NetworkManager/SetCallWaiting: result = '{0}'", result));
        }
    };
    App.uiccInfoPrt.SetCallWaitingDone += captureResults;
    await App.uiccInfoPrt.SetCallWaitingSetting(value == "1", SlotNo);
    tpTimeout -= abort;
    return ret_result;
}

/// <summary>
/// Reads forwarding for one reason and slot. It returns the number when the answer has status 1, an
/// empty string for any other status, and null when the result code is nonzero, the timer fired, or
/// no matching answer arrived before the request completed.
/// </summary>
protected async Task<string> GetCallForwarding(RilCallForwardingReason forwardingReason, ThreadPoolTimer timeout, int SlotNo)
{
    NetworkCallForwardingEventHandler captureResults = null;
    TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
    string ret_result = null;

    // add timeout
    EventHandler abort = null;
    abort = delegate
    {
        tpTimeout -= abort;
        if (!tcs.Task.IsCompleted)
        {
            ret_result = null;
            App.Log("NetworkManager/GetCallForwarding: timeout --> aborted");
        }
    };
    tpTimeout += abort;
    
    captureResults = delegate(string result, int status, int reason, string number)
    {
        // The handler detaches on the first event of any reason, so an answer carrying a different
        // reason uses it up and this call returns null.
        App.uiccInfoPrt.GetCallForwardingSettingsDataReady -= captureResults;
        if (reason == (int)forwardingReason)
        {
            if (!tcs.Task.IsCompleted)
            {
                // Example: result "0", status 1 and number "123" give "123"; result "0" with
                // status 0 gives an empty string, which callers read as forwarding off.
                if (Int32.Parse(result) == 0)
                {
                    // Success
                    ret_result = status == 1 ? number : string.Empty;
                    App.Log(String.Format("NetworkManager/GetCallForwarding: result = '{0}'", status == 1 ? number : string.Empty));
                }
                else
                {
                    // Failed
                    ret_result = null;
                    App.Log(String.Format("NetworkManager/GetCallForwarding: result = NULL"));
                }
            }
        }
        else if (reason == 0)
        {
            // A reason of 0 that is not the requested one is treated as a failure and stores null.
            if (!tcs.Task.IsCompleted)
            {
                ret_result = null;
            }
        }
    };
    App.uiccInfoPrt.GetCallForwardingSettingsDataReady += captureResults;
    await App.uiccInfoPrt.GetCallForwardingSettings(forwardingReason, SlotNo);
    tpTimeout -= abort;
    return ret_result;
}

/// <summary>
/// Adds forwarding to value when it is not blank, otherwise removes it; for the All reason, removal
/// first disables the service status. Returns true only if an answer with the requested reason and
/// result code 0 arrived before the last awaited request completed.
/// </summary>
protected async Task<bool> SetCallForwarding(RilCallForwardingReason forwardingReason, string value, ThreadPoolTimer timeout, int SlotNo)
{
    NetworkEventHandler captureResults = null;
    TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
    bool ret_result = false;

    // add timeout
    EventHandler abort = null;
    abort = delegate
    {
        tpTimeout -= abort;
        if (!tcs.Task.IsCompleted)
        {
            ret_result = false;
            App.Log("NetworkManager/SetCallForwarding: timeout --> aborted");
        }
    };
    tpTimeout += abort;
    
    // One handler listens on the add, remove and set-status events because any of the three paths
    // may answer; it detaches from all three on the first event, so only the first answer is seen.
    captureResults = delegate(string result, int reason)
    {
        App.uiccInfoPrt.AddCallForwardingDone -= captureResults;
        App.uiccInfoPrt.RemoveCallForwardingDone -= captureResults;
        App.uiccInfoPrt.SetCallForwardingDone -= captureResults;
        if (reason == (int)forwardingReason)
        {
            if (!tcs.Task.IsCompleted)
            {
                if (!tcs.Task.IsCompleted)
                {
                    ret_result = Int32.Parse(result) == 0;
                    App.Log(String.Format("NetworkManager/SetCallForwarding: result = '{0}'", result));
                }
            }
        }
    };

    App.uiccInfoPrt.AddCallForwardingDone += captureResults;
    App.uiccInfoPrt.RemoveCallForwardingDone += captureResults;
    App.uiccInfoPrt.SetCallForwardingDone += captureResults;

    // Whitespace-only values count as blank and lead to removal.
    if (!String.IsNullOrWhiteSpace(value))
    {
        bool hasPlus = false;
        string cleanNumber = CallForwardingControl.CleanupNumber(value);

        // A leading plus is sent as a flag rather than as text. Example: "+123" becomes "123" with
        // hasPlus true, while "123" is sent unchanged with hasPlus false.
        if (cleanNumber.StartsWith("+"))
        {
            cleanNumber = cleanNumber.Substring(1);
            hasPlus = true;
        }

        await App.uiccInfoPrt.AddCallForwarding(cleanNumber, forwardingReason, hasPlus, SlotNo);
    }
    else
    {
        if (forwardingReason == RilCallForwardingReason.All)
            await App.uiccInfoPrt.SetCallForwardingStatus(forwardingReason, RilSERVICESETTINGSSTATUS.RIL_SERVICE_SETTING_DISABLED, SlotNo);
        await App.uiccInfoPrt.RemoveCallForwardingSettings(forwardingReason, SlotNo);
    }

    tpTimeout -= abort;
    return ret_result;
}
#endregion

    }
}
