using System;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.Windows;
using System.Collections.ObjectModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;


using NetworkSetting.Resources;

using System.Collections.Concurrent;
using Microsoft.Phone.Tasks;
using System.Threading.Tasks;


#if FEATURE_TEST
using NetworkSetting.Common;
using Nokia.Telephony.Test.Hook;
#endif //FEATURE_TEST

namespace NetworkSetting
{
    public class CDualCallSettingsViewModel : CMainViewModel
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CDualCallSettingsViewModel() : base()
        {
            App.Log("CDualCallSettingsViewModel : constructor");
        }
        #endregion
        #region Smart Dual UI data-model and view-model
        private string NETWORK_SETTINGS_KEY = "Software\\OEM\\Nokia\\NetworkSettings";
        private string HIDE_CALL_SETTINGS = "HideCallSettings";
        private string DISABLE_SMART_DUAL_SIM = "DisableSmartDualSIM";
        /// <summary>
        /// One time initialization for Smart dual sim forward list (MainPage)
        /// one time initialization for call forwarding list (CallFWrdSettingsPage)
        /// </summary>
        public void InitializeSmartDualSettingList()
        {
            CallSettingsPageData.SmartForwardList = new ObservableCollection<string>();
            CallSettingsPageData.SmartForwardList.Add(AppResources.NwwpNetworkOffOptionText);
            CallSettingsPageData.SmartForwardList.Add(AppResources.NwwpNetworkBetweenSIMCardsOptionText);
            CallSettingsPageData.SmartForwardList.Add(AppResources.NwwpNetworkFromSIM1ToSIM2OptionText);
            CallSettingsPageData.SmartForwardList.Add(AppResources.NwwpNetworkFromSIM2ToSIM1OptionText);
            CallSettingsPageData.SmartForwardListIndex = NetworkSettingConstants.INDEX_SD_OFF;
            CallSettingsPageData.SmartDualControlInitialized = true;
        }
        /// <summary>
        /// Refresh smart dual state for UI
        /// </summary>
        public void RefreshSmartDualSettingList()
        {
            if(!CallSettingsPageData.SmartDualControlInitialized) // when this API gets called from tile we need to create this list separately.
            {
                InitializeSmartDualSettingList();
            }
            int state = App.uiccInfoPrt.ReadSmartDualFromRegistry();
            if (state >= 0 && state < 4)
            {
                CallSettingsPageData.LatestSmartDual = state;
                CallSettingsPageData.SmartForwardListIndex = state;
            }
            else
            {
                App.gViewModel.CallSettingsPageData.DCSListPickerEnable = false;
            }
            // This flag tells that entry point for forward program work is from tile or not.
            App.gViewModel.CallSettingsPageData.DCSEnablerFromTile = true;
        }
        /// <summary>
        /// Save phone number from manual entry & contact list into isolated storage so that at program start it can show.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public bool SaveAddedPhoneNumber(string key, string value)
        {
            bool retValue = true;
            IsolatedStorageSettings appsettings = IsolatedStorageSettings.ApplicationSettings;{
                if (!appsettings.Contains(key))
                {
                    try
                    {
                        appsettings.Add(key, value);
                    }
                    catch
                    {
                        value = "";
                        retValue = false;
                    }
                }
                else
                {
                    if (value.CompareTo((string)appsettings[key]) != 0)
                    {
                        appsettings[key] = value;
                    }
                }

            }
            return retValue;
        }
        /// <summary>
        /// This will open default contact list from the phone.
        /// Selecting a contact name might open another list of phone number, in that case only phone number will be returned and updated at application level.
        /// </summary>
        /// <returns></returns>
        public Task<string> SelectContact()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
            var chooser = new PhoneNumberChooserTask();
            EventHandler<PhoneNumberResult> captureResults = (o, e) =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    tcs.SetResult(e.TaskResult == TaskResult.OK ? e.PhoneNumber : string.Empty);
                }
            };

            chooser.Completed += captureResults;

            // Clean up the event handler when we're done.  If not, the
            // PhoneNumberChooserTask will never get garbage collected
            tcs.Task.ContinueWith((t) => { chooser.Completed -= captureResults; });

            // It is important to do this on the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(() => { chooser.Show(); });

            return tcs.Task;
        }
        /// <summary>
        /// On the navigated to call settings page.
        /// </summary>
        public void RefreshVisibilities(ref bool callWaiting, ref bool callForwarding)
        {
            App.Log("CallSettingsPage/OnNavigatedTo: Refresh Visibility");
            // check registry keys for visibility
            if (App.Native != null && App.Native.RegistryValueExists(NETWORK_SETTINGS_KEY, HIDE_CALL_SETTINGS))
            {
                int registry = App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, HIDE_CALL_SETTINGS);
                callWaiting = (registry != 1);
                CallSettingsPageData.CallWaitingPanel = callWaiting ? Visibility.Visible : Visibility.Collapsed;
                callForwarding = (registry == 2);
                CallSettingsPageData.CallForwardingPanel = (callForwarding) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                callWaiting = false;
                CallSettingsPageData.CallWaitingPanel = Visibility.Collapsed;
                callForwarding = false;
                CallSettingsPageData.CallForwardingPanel = Visibility.Collapsed;
            }
        }
        public void RefreshSmartDualSIMPanel()
        {
            App.Log("MainPage: Refresh Smart Dual SIM");
            Visibility tempSmartDualSIMDisablePanel = Visibility.Visible;
            if ((App.Native != null) && (App.Native.RegistryValueExists(NETWORK_SETTINGS_KEY, DISABLE_SMART_DUAL_SIM)))
            {
                tempSmartDualSIMDisablePanel = (App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, DISABLE_SMART_DUAL_SIM) == 1 ? Visibility.Collapsed : Visibility.Visible);
            }
            if ((CallSettingsPageData.CallForwardingPanel == Visibility.Collapsed) || (tempSmartDualSIMDisablePanel == Visibility.Collapsed))
            {
                CallSettingsPageData.SmartDualSIMPanel = Visibility.Collapsed; // smart dual setting is disabled for hiding critical setting or disabling smart dual from registry
            }
            else
            {
                CallSettingsPageData.SmartDualSIMPanel = Visibility.Visible;
            }
        }
        /// <summary>
        /// Save the state in registry.
        /// This method should be called only when the uicc info service is available.
        /// </summary>
        /// <param name="smartDualState"></param>
        public void SetSmartDualState(SmartDualSettingChoice smartDualState)
        {
            CallSettingsPageData.LatestSmartDual = (int)smartDualState;
            App.uiccInfoPrt.WriteSmartDualInRegistry((int)smartDualState);
        }
        /// <summary>
        /// Save smart dual setting state in Is
        /// </summary>
        public void SaveSmartDualSettingStatesInIS()
        {
            IsolatedStorageSettings appsettings = IsolatedStorageSettings.ApplicationSettings;{
                appsettings["SmartDualCWSIM1"] = (int)(App.gViewModel.CallSettingsPageData.CWSIM1SDStatus);
                appsettings["SmartDualCWSIM2"] = (int) (App.gViewModel.CallSettingsPageData.CWSIM2SDStatus);
                appsettings["SmartDualCFSIM1"] = (int) (App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus);
                appsettings["SmartDualCFSIM2"] = (int) (App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus);
                appsettings["SmartDualRemovalSucceeded"] = App.gViewModel.CallSettingsPageData.SmartDualRemovalSucceeded;
                appsettings["SmartDualSettingSucceeded"] = App.gViewModel.CallSettingsPageData.SmartDualSettingSucceeded;
                appsettings["FailedSmartDualNo"] = App.gViewModel.CallSettingsPageData.NoOfSmartDualFailedSettings;
                appsettings.Save();
            }
        }
        /// <summary>
        /// Update smart dual setting states from Is
        /// </summary>
        public void UpdateSmartDualStatesFromIS()
        {
            IsolatedStorageSettings appsettings = IsolatedStorageSettings.ApplicationSettings;{
                if(appsettings.Contains("SmartDualCWSIM1"))
                {
                    App.gViewModel.CallSettingsPageData.CWSIM1SDStatus = (SmartDualCallSettingState)((int)appsettings["SmartDualCWSIM1"]);
                }
                if(appsettings.Contains("SmartDualCWSIM2"))
                {
                    App.gViewModel.CallSettingsPageData.CWSIM2SDStatus = (SmartDualCallSettingState)((int)appsettings["SmartDualCWSIM2"]);
                }
                if(appsettings.Contains("SmartDualCFSIM1"))
                {
                    App.gViewModel.CallSettingsPageData.CFUnreachableSIM1SDStatus = (SmartDualCallSettingState)((int)appsettings["SmartDualCFSIM1"]);
                }
                if(appsettings.Contains("SmartDualCFSIM2"))
                {
                    App.gViewModel.CallSettingsPageData.CFUnreachableSIM2SDStatus = (SmartDualCallSettingState)((int)appsettings["SmartDualCFSIM2"]);
                }
                if(appsettings.Contains("SmartDualRemovalSucceeded"))
                {
                    App.gViewModel.CallSettingsPageData.SmartDualRemovalSucceeded = (bool)(appsettings["SmartDualRemovalSucceeded"]);
                }
                if(appsettings.Contains("SmartDualSettingSucceeded"))
                {
                    App.gViewModel.CallSettingsPageData.SmartDualSettingSucceeded = (bool)(appsettings["SmartDualSettingSucceeded"]);
                }
                if (appsettings.Contains("SmartDualSettingSucceeded"))
                {
                    App.gViewModel.CallSettingsPageData.NoOfSmartDualFailedSettings = (int)(appsettings["FailedSmartDualNo"]);
                }
            }
        }
        /// <summary>
        /// Set the string in the text binder according to the states.
        /// </summary>
        public void SetSmartDualInfoText()
        {
            if (!App.gViewModel.CallSettingsPageData.SmartDualPreperationSucceeded)
            {
                App.Log("If preperation failed we should not manipulate the text because nothing has changed from the last try");
                return;
            }
            if (App.gViewModel.CallSettingsPageData.SmartDualSettingSucceeded && App.gViewModel.CallSettingsPageData.SmartDualRemovalSucceeded)
            {
                App.gViewModel.CallSettingsPageData.SmartDualTextBinder = SmartDualTextStates.SDTextDefault;
            }
            else if (App.gViewModel.CallSettingsPageData.SmartDualSettingSucceeded == false &&
                    App.gViewModel.CallSettingsPageData.SmartDualRemovalSucceeded)
            {
                if(App.gViewModel.CallSettingsPageData.NoOfSmartDualFailedSettings > 0)
                {
                    App.gViewModel.CallSettingsPageData.SmartDualTextBinder = SmartDualTextStates.SDTextSettingFailed;
                }
                else
                {
                    App.gViewModel.CallSettingsPageData.SmartDualTextBinder = SmartDualTextStates.SDTextDefault;
                }
            }
            else
            {
                if(App.gViewModel.CallSettingsPageData.NoOfSmartDualFailedSettings > 0)
                {
                    App.gViewModel.CallSettingsPageData.SmartDualTextBinder = SmartDualTextStates.SDTextRemovalFailed;
                }
                else
                {
                    App.gViewModel.CallSettingsPageData.SmartDualTextBinder = SmartDualTextStates.SDTextDefault;
                }
            }
        }
        public string SmartDualString(int SmartDualState)
        {
            string strSmartDualState = "";
            switch (SmartDualState)
            {
                case NetworkSettingConstants.INDEX_SD_OFF:
                    strSmartDualState = AppResources.NwwpNetworkOffOptionText;
                    break;
                case NetworkSettingConstants.INDEX_SD_BETWEEN_SIMS:
                    strSmartDualState = AppResources.NwwpNetworkBetweenSIMCardsOptionText;
                    break;
                case NetworkSettingConstants.INDEX_SD_SIM1_TO_SIM2:
                    strSmartDualState = AppResources.NwwpNetworkFromSIM1ToSIM2OptionText;
                    break;
                case NetworkSettingConstants.INDEX_SD_SIM2_TO_SIM1:
                    strSmartDualState = AppResources.NwwpNetworkFromSIM2ToSIM1OptionText;
                    break;
                default:
                    break;
            }    
            return strSmartDualState;
        }
        #endregion
    }
}
