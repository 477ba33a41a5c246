/*
 * Reads and writes phone call settings (call waiting and the four call-forwarding cases) through
 * the native cellular layer, and reports progress to the UI through events. Refresh and
 * UpdateSetting each drive a cycle. A cycle raises NetworkBusy, asks App.uiccInfoPrt for the data
 * SIM connection speed, calls the Get/Set helpers, raises Success or NetworkError per setting and
 * ends with NetworkDone. Every helper turns one native callback into a Task via
 * TaskCompletionSource and races it against a DispatcherTimer from StartNewTimeout, so a missing
 * answer ends as null or false after TimeOutTime seconds. The public Is...Succeeded flags are
 * shared state, rebuilt at the start of each cycle and combined at its end to decide whether a
 * 4G-specific error event is raised.
 */
namespace NetworkSetting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using CellNative;
    using NetworkPlusCellularPRT;
    using Microsoft.Phone.Info;
    using Microsoft.Phone.Shell;
    using System.Windows.Threading;

    /// <summary>
    /// Every native call goes through App.Native, and because the cycle methods are async void,
    /// callers learn of progress and completion only through the events below.
    /// </summary>
    internal class NetworkManager
    {
        /// <summary>
        /// Raised at the start of each Refresh and UpdateSetting cycle; NetworkDone pairs with it
        /// at the end.
        /// </summary>
        public event EventHandler NetworkBusy;

        public event EventHandler NetworkDone;

        /// <summary>
        /// Raised when an update's write failed while the data SIM is in LTE mode, cellular
        /// settings are available and VoLTE is off.
        /// </summary>
        public event EventHandler SettingNetworkErrorin4G;

        /// <summary>
        /// Raised under the same LTE conditions when a Refresh cycle ends with any flagged setting
        /// failed, or when an update's write succeeded but its read-back failed.
        /// </summary>
        public event EventHandler ReadingNetworkErrorin4G;

        /// <summary>
        /// Raised before every read attempt in Refresh, so up to three times for one setting.
        /// </summary>
        public event SettingEventHandler Checking;

        public event SettingEventHandler Saving;

        public event SettingEventHandler Success;

        /// <summary>
        /// Raised with a null value after each failed attempt, so one setting can get NetworkError
        /// several times before a Success.
        /// </summary>
        public event SettingEventHandler NetworkError;

        /// <summary>
        /// True for the whole of a Refresh cycle; UpdateSetting drops requests while it or IsSaving
        /// is set.
        /// </summary>
        public bool IsRefreshing { get; set; }

        public bool IsSaving { get; set; }

        /// <summary>Indicates whether we got Failure for a GetCallForwarding query with an AccessDenied reason (0x9a). Since the End-User can't control the Minimized Forwarding,
        /// we suppose that the SIM Card is disallowing this access, so we indicate the state in the field below and won't perform another query in any later cycles.</summary>
        public bool IsMinimizedForwardWhenNoAnswer { get; set; }

        /// <summary>Indicates whether we got Failure for a GetCallForwarding query with an AccessDenied reason (0x9a). Since the End-User can't control the Minimized Forwarding,
        /// we suppose that the SIM Card is disallowing this access, so we indicate the state in the field below and won't perform another query in any later cycles.</summary>
        public bool IsMinimizedForwardWhenBusy { get; set; }

        /// <summary>Indicates whether we got Failure for a GetCallForwarding query with an AccessDenied reason (0x9a). Since the End-User can't control the Minimized Forwarding,
        /// we suppose that the SIM Card is disallowing this access, so we indicate the state in the field below and won't perform another query in any later cycles.</summary>
        public bool IsMinimizedForwardWhenUnreachable { get; set; }

        /// <summary>Indicates whether the CallWaiting setting was succesfully retrieved during a Refresh.</summary>
        public bool IsCallWaitingSucceeded { get; set; }

        /// <summary>Indicates whether the ForwardAllCalls setting was succesfully retrieved during a Refresh.</summary>
        public bool IsForwardAllCallsSucceeded { get; set; }

        /// <summary>Indicates whether the ForwardWhenNoAnswer setting was succesfully retrieved during a Refresh.</summary>
        public bool IsForwardWhenNoAnswerSucceeded { get; set; }

        /// <summary>Indicates whether the ForwardWhenBusy setting was succesfully retrieved during a Refresh.</summary>
        public bool IsForwardWhenBusySucceeded { get; set; }

        /// <summary>Indicates whether the ForwardWhenUnreachable setting was succesfully retrieved during a Refresh.</summary>
        public bool IsForwardWhenUnreachableSucceeded { get; set; }

        /// <summary>
        /// Interval in seconds for every DispatcherTimer made by StartNewTimeout; one timer covers
        /// one request, or in UpdateSetting the write and then the read-back after a restart.
        /// </summary>
        private double TimeOutTime = 15.0;

        /// <summary>
        /// Starts with nothing in progress, no setting minimized and every setting counted as
        /// succeeded, the same state ResetSettingfinalStates produces.
        /// </summary>
        public NetworkManager()
        {
            App.Log("NetworkManager: Initialize");
            //reset flags indicating access denied
            IsRefreshing = false;
            IsSaving = false;
            IsMinimizedForwardWhenNoAnswer = false;
            IsMinimizedForwardWhenBusy = false;
            IsMinimizedForwardWhenUnreachable = false;
            IsCallWaitingSucceeded = true;
            IsForwardAllCallsSucceeded = true;
            IsForwardWhenNoAnswerSucceeded = true;
            IsForwardWhenBusySucceeded = true;
            IsForwardWhenUnreachableSucceeded = true;
        }

        /// <summary>Refresh the settings cycling through each one.</summary>
        /// <param name="settings">The settings to refresh.</param>
        public async void Refresh(List<SettingKind> settings)
        {
            // Callers cannot await this method, and exceptions such as the unknown-setting
            // ArgumentException surface on the calling synchronization context rather than to the
            // caller.
            App.Log("NetworkManager/Refresh: Cycle started");
            emit(NetworkBusy);
            IsRefreshing = true;
            // Clears the results of any earlier cycle so the check at the end reflects only this
            // one; settings not in the list stay true.
            ResetSettingfinalStates();
            string value = null;
            // Stored before any read; it is compared with the LTE mode at the end to decide on the
            // 4G error event.
            App.gViewModel.CallSettingsPageData.DataSIMMode = await App.uiccInfoPrt.GetDataSIMConnectionSpeed();

            // Settings are read strictly one after another in list order; each read is awaited
            // before the next native request goes out.
            foreach (SettingKind currentSetting in settings)
            {
                //Publishing setting retrieval has just started, to change Settings until retrieval ends

                for (int i = 0; i < 3; i++)
                {

                    // Each setting gets up to three attempts; a successful read breaks out early,
                    // otherwise the loop pauses and tries again.
                    if (Checking != null)
                    {
                        Checking(this, new SettingEventArgs(currentSetting, null));
                    }
                    // A fresh timer per attempt; if the native layer never answers, its Tick
                    // completes the awaited task with null and the attempt counts as failed.
                    var timeout = StartNewTimeout();
                    // A minimized setting is not read, and this empty answer counts as read.
                    value = String.Empty;
                    // From the helpers, null means failure (error result or timeout), an empty
                    // string means the setting is off or was skipped, and any other string is the
                    // value to show.
                    switch (currentSetting)
                    {
                        case SettingKind.CallWaiting:
                            App.Log("NetworkManager/Refresh: Checking CallWaiting");
                            value = await GetCallWaiting(timeout);
                            break;

                        case SettingKind.ForwardAllCalls:
                            App.Log("NetworkManager/Refresh: Checking ForwardAllCalls");
                            value = await GetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_UNCONDITIONAL, timeout);
                            break;

                        case SettingKind.ForwardWhenNoAnswer:
                            if (!IsMinimizedForwardWhenNoAnswer)
                            {
                                App.Log("NetworkManager/Refresh: Checking ForwardWhenNoAnswer");
                                value = await GetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_NO_REPLY, timeout);
                            }
                            break;

                        case SettingKind.ForwardWhenBusy:
                            if (!IsMinimizedForwardWhenBusy)
                            {
                                App.Log("NetworkManager/Refresh: Checking ForwardWhenBusy");
                                value = await GetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_BUSY, timeout);
                            }
                            break;

                        case SettingKind.ForwardWhenUnreachable:
                            if (!IsMinimizedForwardWhenUnreachable)
                            {
                                App.Log("NetworkManager/Refresh: Checking ForwardWhenUnreachable");
                                value = await GetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_NOT_REACHABLE, timeout);
                            }
                            break;

                        case SettingKind.Uicc1PhoneNumber:
                            if (!IsMinimizedForwardWhenUnreachable)
                            {
                                // GetUicc1PhoneNumber completes at once with a non-null string, so
                                // this case succeeds on the first attempt.
                                value = await GetUicc1PhoneNumber(timeout);
                            }
                            break;

                        default:
                            // Stops the timer before throwing so it does not keep ticking after
                            // the cycle is abandoned.
                            timeout.Stop();
                            throw new System.ArgumentException("Unknown setting");
                    }
                    // Stopping keeps the timer from ticking again; its Tick handler stays attached
                    // but would find the task already completed.
                    timeout.Stop();
                    if (value != null)
                    {
                        App.Log("NetworkManager/Refresh: Success");
                        // Registering after every attempt means the flag holds the last attempt's
                        // outcome: fail, fail, succeed leaves it true, while three failures leave
                        // it false.
                        RegisterSettingFinalState(currentSetting, true);
                        emit(Success, currentSetting, value);
                        break;
                    }
                    else
                    {
                        App.Log("NetworkManager/Refresh: NetworkError, waiting 3 secs");
                        RegisterSettingFinalState(currentSetting, false);
                        emit(NetworkError, currentSetting, value);
                        // The pause also follows the third failed attempt, so a setting whose
                        // every attempt times out holds the cycle for about 3 × (15 + 3) = 54
                        // seconds.
                        await Task.Delay(3000); //3 secs
                    }

                }
            }
            App.Log("NetworkManager/Refresh: Cycle Done");

            // Uicc1PhoneNumber has no flag, so it never affects this result.
            bool overallSucceed = IsCallWaitingSucceeded && IsForwardAllCallsSucceeded && IsForwardWhenBusySucceeded && IsForwardWhenNoAnswerSucceeded && IsForwardWhenUnreachableSucceeded;
            emit(NetworkDone);
            // Raised only after NetworkDone, and only when some flagged read failed while the data
            // SIM is in LTE mode, cellular settings are available and VoLTE is off.
            if ((!overallSucceed) && (App.gViewModel.CallSettingsPageData.DataSIMMode == NetworkPlusCellularPRT.NetMode.RIL_NM_E_MODE_NETWORK_LTE) && (App.gViewModel.CallSettingsPageData.CellularSettingsAvailable) && (!App.gViewModel.CallSettingsPageData.IsVolteEnabled))
                emit(ReadingNetworkErrorin4G);

            // Cleared after all events have been raised synchronously, so UpdateSetting stays
            // blocked until this cycle's handlers have run.
            IsRefreshing = false;
        }

        /// <summary>Register the success or failure of the last action.</summary>
        /// <param name="setting">The setting to register.</param>
        /// <param name="state">Its final state.</param>
        private void RegisterSettingFinalState(SettingKind setting, bool state)
        {
            // Settings without a flag, such as Uicc1PhoneNumber, match no case and are not
            // recorded.
            switch (setting)
            {
                case SettingKind.CallWaiting:
                    IsCallWaitingSucceeded = state;
                    break;

                case SettingKind.ForwardAllCalls:
                    IsForwardAllCallsSucceeded = state;
                    break;

                case SettingKind.ForwardWhenBusy:
                    IsForwardWhenBusySucceeded = state;
                    break;

                case SettingKind.ForwardWhenNoAnswer:
                    IsForwardWhenNoAnswerSucceeded = state;
                    break;

                case SettingKind.ForwardWhenUnreachable:
                    IsForwardWhenUnreachableSucceeded = state;
                    break;
            }
        }
        /// <summary>
        /// Marks every flagged setting as succeeded, so a cycle that touches only some settings
        /// judges overall success by those alone.
        /// </summary>
        private void ResetSettingfinalStates()
        {
            IsCallWaitingSucceeded = true;
            IsForwardAllCallsSucceeded = true;
            IsForwardWhenNoAnswerSucceeded = true;
            IsForwardWhenBusySucceeded = true;
            IsForwardWhenUnreachableSucceeded = true;
        }

        /// <summary>Update a setting.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        public async void UpdateSetting(object sender, SettingEventArgs e)
        {
            // A request that arrives while a refresh or another save runs is dropped after this
            // log line, with no event raised.
            App.Log("NetworkManager/UpdateSetting: Cycle started");
            if (!IsRefreshing && !IsSaving)
            {
                // Set before the first await, so a second call arriving during
                // GetDataSIMConnectionSpeed is already rejected.
                IsSaving = true;
                string value = null;
                App.gViewModel.CallSettingsPageData.DataSIMMode = await App.uiccInfoPrt.GetDataSIMConnectionSpeed();
                emit(NetworkBusy);
                // Saving carries the requested value; this path raises no Checking event.
                emit(Saving, e.Setting, e.Value);

                // After this reset only the flag of the setting being written can turn false, so
                // overallSucceed below reports just this write.
                ResetSettingfinalStates();

                // One timer covers both the write and the read-back, restarted between them.
                var timeout = StartNewTimeout();
                switch (e.Setting)
                {
                    case SettingKind.CallWaiting:
                        App.Log("NetworkManager/UpdateSetting: Update CallWaiting");
                        // The flag becomes true only when the native layer reports result 0 before
                        // the timer ticks.
                        IsCallWaitingSucceeded = await SetCallWaiting(e.Value, timeout);
                        break;

                    case SettingKind.ForwardAllCalls:
                        App.Log("NetworkManager/UpdateSetting: Update ForwardAllCalls");
                        IsForwardAllCallsSucceeded = await SetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_UNCONDITIONAL, e.Value, timeout);
                        break;

                    case SettingKind.ForwardWhenNoAnswer:
                        App.Log("NetworkManager/UpdateSetting: Update ForwardWhenNoAnswer");
                        IsForwardWhenNoAnswerSucceeded = await SetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_NO_REPLY, e.Value, timeout);
                        break;

                    case SettingKind.ForwardWhenBusy:
                        App.Log("NetworkManager/UpdateSetting: Update ForwardWhenBusy");
                        IsForwardWhenBusySucceeded = await SetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_BUSY, e.Value, timeout);
                        break;

                    case SettingKind.ForwardWhenUnreachable:
                        App.Log("NetworkManager/UpdateSetting: Update ForwardWhenUnreachable");
                        IsForwardWhenUnreachableSucceeded = await SetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_NOT_REACHABLE, e.Value, timeout);
                        break;
                    case SettingKind.Uicc1PhoneNumber:
                        // The write result is discarded and no flag is set, so this case always
                        // counts as a successful write.
                        await SetUicc1PhoneNumber(e.Value, timeout);
                        break;
                    default:
                        timeout.Stop();
                        throw new System.ArgumentException("Unknown setting");
                }

                timeout.Stop();
                // Stop then Start restarts the interval, giving the read-back its own full period;
                // the write's Tick handler stays subscribed but does nothing because its task is
                // already completed.
                timeout.Start();
                // Reads the setting back after the write; the value read here, not e.Value, is
                // what Success carries.
                switch (e.Setting)
                {
                    case SettingKind.CallWaiting:
                        App.Log("NetworkManager/UpdateSetting: Checking CallWaiting");
                        value = await GetCallWaiting(timeout);
                        break;

                    case SettingKind.ForwardAllCalls:
                        App.Log("NetworkManager/UpdateSetting: Checking ForwardAllCalls");
                        value = await GetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_UNCONDITIONAL, timeout);
                        break;

                    case SettingKind.ForwardWhenNoAnswer:
                        App.Log("NetworkManager/UpdateSetting: Checking ForwardWhenNoAnswer");
                        value = await GetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_NO_REPLY, timeout);
                        break;

                    case SettingKind.ForwardWhenBusy:
                        App.Log("NetworkManager/UpdateSetting: Checking ForwardWhenBusy");
                        value = await GetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_BUSY, timeout);
                        break;

                    case SettingKind.ForwardWhenUnreachable:
                        App.Log("NetworkManager: Update ForwardWhenUnreachable");
                        value = await GetCallForwarding(RilCallForwardingReason.SRIL_CC_REASON_NOT_REACHABLE, timeout);
                        break;
                    case SettingKind.Uicc1PhoneNumber:
                        value = await GetUicc1PhoneNumber(timeout);
                        break;
                    default:
                        timeout.Stop();
                        throw new System.ArgumentException("Unknown setting");
                }
                timeout.Stop();
                bool overallSucceed;

                // Reflects only the write, because the reset above left every other flag true.
                overallSucceed = IsCallWaitingSucceeded && IsForwardAllCallsSucceeded && IsForwardWhenBusySucceeded && IsForwardWhenNoAnswerSucceeded && IsForwardWhenUnreachableSucceeded;

                // Tracks only the read-back: it ends false exactly when value is null.
                bool success = true;

                App.Log("NetworkManager/UpdateSetting: Success");
                success = true;
                {
                    if (value != null)
                    {
                        App.Log("NetworkManager/UpdateSetting: Success");
                        emit(Success, e.Setting, value);
                    }
                    else
                    {
                        App.Log("NetworkManager/UpdateSetting: NetworkError");
                        emit(NetworkError, e.Setting, value);
                        success = false;
                    }
                }
                App.Log("NetworkManager/UpdateSetting: Cycle Done");
                // Refresh does not check IsSaving, so a refresh can start during this update's
                // awaits; in that case NetworkDone is left to the refresh cycle.
                if (!IsRefreshing)
                {
                    emit(NetworkDone);
                }

                // A failed write leads to SettingNetworkErrorin4G; a successful write whose
                // read-back failed leads to ReadingNetworkErrorin4G; both need the LTE,
                // cellular-available and VoLTE-off conditions.
                if (!overallSucceed)
                {
                    if ((App.gViewModel.CallSettingsPageData.DataSIMMode == NetworkPlusCellularPRT.NetMode.RIL_NM_E_MODE_NETWORK_LTE) && (App.gViewModel.CallSettingsPageData.CellularSettingsAvailable) && (!App.gViewModel.CallSettingsPageData.IsVolteEnabled))
                        emit(SettingNetworkErrorin4G);
                }
                else
                {
                    if ((!success) && (App.gViewModel.CallSettingsPageData.DataSIMMode == NetworkPlusCellularPRT.NetMode.RIL_NM_E_MODE_NETWORK_LTE) && (App.gViewModel.CallSettingsPageData.CellularSettingsAvailable) && (!App.gViewModel.CallSettingsPageData.IsVolteEnabled))
                        emit(ReadingNetworkErrorin4G);
                }
                // Cleared last, so another UpdateSetting is accepted only after all events of this
                // one have run.
                IsSaving = false;
            }
        }

        /// <summary>Cycle the start of a new timeout.</summary>
        /// <returns>A new timeout.</returns>
        private System.Windows.Threading.DispatcherTimer StartNewTimeout()
        {
            // The timer is already running when returned. Each helper attaches its own Tick
            // handler, and the caller must Stop the timer, because a DispatcherTimer keeps ticking
            // every interval until stopped.
            App.Log(string.Format("NetworkManager:Starting new timeout of {0:##.#} seconds", TimeOutTime));
            var timeout = new System.Windows.Threading.DispatcherTimer();
            timeout.Interval = TimeSpan.FromSeconds(TimeOutTime);
            timeout.Start();
            return timeout;
        }

        /// <summary>
        /// Passing the event as an argument hands over the delegate as it was at the call; the null
        /// check skips raising when nothing is subscribed.
        /// </summary>
        private void emit(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Wraps setting and value into new SettingEventArgs; value defaults to null, as
        /// NetworkError uses it.
        /// </summary>
        private void emit(SettingEventHandler handler, SettingKind setting, string value = null)
        {
            if (handler != null)
            {
                handler(this, new SettingEventArgs(setting, value));
            }
        }

        /// <summary>
        /// Whichever comes first, the native reply or the timer's Tick, completes the task; the
        /// IsCompleted checks turn every later signal into a no-op instead of an exception from
        /// SetResult.
        /// </summary>
        protected Task<string> GetCallWaiting(System.Windows.Threading.DispatcherTimer timeout)
        {
            var tcs = new TaskCompletionSource<string>();
            EventHandler onTimeout = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(null);
                    App.Log("NetworkManager/GetCallWaiting: timeout --> aborted");
                }
            };
            timeout.Tick += onTimeout;
            NetworkCallWaitingEventHandler captureResults = (string result, int status, string cbSize, int context) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    // Result 0 means the query worked and the status number is returned as text,
                    // e.g. status 1 gives "1"; any other result gives null. result must parse as
                    // an integer.
                    if (int.Parse(result) == 0)
                    {
                        tcs.SetResult(String.Format("{0}", status));
                    }
                    else
                    {
                        tcs.SetResult(null);
                    }
                    App.Log(String.Format("NetworkManager/GetCallWaiting/captureResults: result:{0}, status:{1}", result, status));
                    
                }
            };
            // Subscribed before the native request is sent, so a reply that arrives at once is not
            // missed.
            App.Native.GetCallWaitingSettingsDataReady += captureResults;
            // Unsubscribes once the task completes by either path, so later replies no longer
            // reach this finished request.
            tcs.Task.ContinueWith(t =>
            {
                App.Native.GetCallWaitingSettingsDataReady -= captureResults;
            });
            App.Native.GetCallWaitingSettings();
            return tcs.Task;
        }

        protected Task<bool> SetCallWaiting(string value, System.Windows.Threading.DispatcherTimer timeout)
        {
            var tcs = new TaskCompletionSource<bool>();
            EventHandler onTimeout = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(false);
                    App.Log("NetworkManager/SetCallWaiting: timeout --> aborted");
                }
            };
            timeout.Tick += onTimeout;
            NetworkEventHandler captureResults = (string result, int reason) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    // Result 0 means the write was accepted; any other integer gives false.
                    tcs.SetResult(int.Parse(result) == 0);
                    App.Log((String.Format("NetworkManager/SetCallWaiting: result = '{0}'", result)));
                }
            };
            App.Native.SetCallWaitingDone += captureResults;
            tcs.Task.ContinueWith(t =>
            {
                App.Native.SetCallWaitingDone -= captureResults;
            });
            // Only the string "1" enables call waiting; any other value, including null or empty,
            // disables it.
            App.Native.SetCallWaitingStatus(value == "1");

            return tcs.Task;
        }

        /// <summary>
        /// Works like GetCallWaiting, but the native request and its reply are tied to one
        /// forwarding reason.
        /// </summary>
        protected Task<string> GetCallForwarding(RilCallForwardingReason forwardingReason, System.Windows.Threading.DispatcherTimer timeout)
        {
            var tcs = new TaskCompletionSource<string>();
            EventHandler onTimeout = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(null);
                    App.Log("NetworkManager/GetCallForwarding: timeout --> aborted");
                }
            };
            timeout.Tick += onTimeout;
            NetworkCallForwardingEventHandler captureResults = (string result, int status, int reason, string number) =>
            {
                // All forwarding reasons share GetCallForwardingSettingsDataReady, so replies for
                // other reasons are ignored and leave this task pending.
                if (reason == (int)forwardingReason)
                {
                    if (!tcs.Task.IsCompleted)
                    {
                        if (int.Parse(result) == 0)
                        {
                            // Status 1 means forwarding is active and the number is returned; any
                            // other status gives an empty string for forwarding off. For example,
                            // result "0" with status 0 gives "".
                            tcs.SetResult(status == 1 ? number : string.Empty);
                            App.Log(String.Format("NetworkManager/GetCallForwarding: result = '{0}'", (status == 1 ? number : string.Empty)));
                        }
                        else
                        {
                            tcs.SetResult(null);
                            App.Log(String.Format("NetworkManager/GetCallForwarding: result = NULL"));
                        }
                    }
                }
            };
            App.Native.GetCallForwardingSettingsDataReady += captureResults;
            tcs.Task.ContinueWith(t =>
            {
                App.Native.GetCallForwardingSettingsDataReady -= captureResults;
            });
            App.Native.GetCallForwardingSettings(forwardingReason);
            return tcs.Task;
        }

        /// <summary>
        /// Depending on the branch below, the write ends through the Add, Remove or SetStatus
        /// completion event, so one handler listens to all three and filters by reason.
        /// </summary>
        protected Task<bool> SetCallForwarding(RilCallForwardingReason forwardingReason, string value, System.Windows.Threading.DispatcherTimer timeout)
        {
            var tcs = new TaskCompletionSource<bool>();
            EventHandler onTimeout = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(false);
                    App.Log("NetworkManager/SetCallForwarding: timeout --> aborted");
                }
            };
            timeout.Tick += onTimeout;

            NetworkEventHandler captureResults = (string result, int reason) =>
            {
                if (reason == (int)forwardingReason)
                {
                    if (!tcs.Task.IsCompleted)
                    {
                        // Once the outer check has passed, this inner check always holds as well.
                        if (!tcs.Task.IsCompleted)
                        {
                            tcs.SetResult(int.Parse(result) == 0);
                            App.Log(String.Format("NetworkManager/SetCallForwarding: result = '{0}'", result));
                        }
                    }
                }
            };
            App.Native.AddCallForwardingDone += captureResults;
            App.Native.RemoveCallForwardingDone += captureResults;
            App.Native.SetCallForwardingDone += captureResults;
            tcs.Task.ContinueWith(t =>
            {
                App.Native.AddCallForwardingDone -= captureResults;
                App.Native.RemoveCallForwardingDone -= captureResults;
                App.Native.SetCallForwardingDone -= captureResults;
            });
            // A non-blank value adds forwarding to that number; null, empty or whitespace removes
            // forwarding for this reason.
            if (!string.IsNullOrWhiteSpace(value))
            {
                bool international = false;
                string number = CallForwardingControl.CleanupNumber(value);
                // After CleanupNumber, a leading '+' is dropped and passed as the international
                // flag instead: "+123" becomes "123" with international true.
                if (number.StartsWith("+"))
                {
                    number = number.Substring(1);
                    international = true;
                }
                App.Native.AddCallForwarding(number, forwardingReason, international);
            }
            else
            {
                if (forwardingReason == RilCallForwardingReason.SRIL_CC_REASON_UNCONDITIONAL)    //CellNative bug - RemoveCallForwarding(SRIL_CC_REASON_UNCONDITIONAL) does not get an anwser from CellNative
                {
                    // Its completion is expected on SetCallForwardingDone, one of the three events
                    // subscribed above.
                    App.Native.SetCallForwardingStatus(RilCallForwardingReason.SRIL_CC_REASON_UNCONDITIONAL, false);
                }
                else
                {
                    App.Native.RemoveCallForwarding(forwardingReason);
                }
            }
            return tcs.Task;
        }

        /// <summary>
        /// Completes synchronously before returning, so the timer handler never changes the result
        /// and the caller always sees a non-null value.
        /// </summary>
        protected Task<string> GetUicc1PhoneNumber(System.Windows.Threading.DispatcherTimer timeout)
        {
            var tcs = new TaskCompletionSource<string>();
            EventHandler onTimeout = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(null);
                    App.Log("NetworkManager/GetUicc1PhoneNumber: timeout --> aborted");
                }
            };
            timeout.Tick += onTimeout;
            tcs.Task.ContinueWith(t =>
            {
            });
            tcs.SetResult("SIM1: +35812345678");
            return tcs.Task;
        }

        /// <summary>
        /// Completes with true at once, makes no native call and does not use value, so the timer
        /// handler never changes the result.
        /// </summary>
        protected Task<bool> SetUicc1PhoneNumber(string value, DispatcherTimer timeout)
        {
            var tcs = new TaskCompletionSource<bool>();
            EventHandler onTimeout = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(false);
                    App.Log("NetworkManager/SetUicc1PhoneNumber: timeout --> aborted");
                }
            };
            timeout.Tick += onTimeout;
            tcs.Task.ContinueWith(t =>
            {
            });
            tcs.SetResult(true);
            return tcs.Task;
        }
    }
}
