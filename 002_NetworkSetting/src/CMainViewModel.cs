/*
 * Connects the native SIM component (App.uiccInfoPrt) and the registry helper (App.Native) to two
 * bound data objects, MainPageData and CallSettingsPageData. Construction makes sure the Force3G
 * switch value exists, subscribes to the SIM slot and initialization callbacks, and starts a
 * one-time asynchronous initialization. Every callback moves its work onto the UI dispatcher.
 * There it fills in per-slot SIM data, sets the start tile title, compares the current ICCIDs with
 * the stored ones and may raise the prompt events. The other public methods read registry flags to
 * show or hide settings panels, switch Force3G on or off by saving and restoring bits of a
 * system-type value, and resolve stored phone numbers to contact names for the forwarding
 * selection lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;

using NetworkSetting.Resources;

using NetworkPlusCellularPRT;

namespace NetworkSetting
{
    /// <summary>
    /// Many members write through App.gViewModel instead of this, so the code assumes the instance
    /// built here is the one stored in App.gViewModel.
    /// </summary>
    public class CMainViewModel : ObservableObject
    {
        /// <summary>
        /// Registry key paths and value names passed to App.Native. The _BLUE variants are used in
        /// place of the plain keys whenever App.UseBlueRegisteryPath is true.
        /// </summary>
        private String NETWORK_SETTINGS_KEY = @"Software\OEM\Nokia\NetworkSettings";
        private String HIDE_FEMTOCELL_SEARCH = "HideFemtocellSearch";
        private String HIDE_CALL_SETTINGS = "HideCallSettings";
        private String HIDE_SMS_ENCODING = "HideSMSEncoding";
        private String HIDE_FORCE3G = "HideForce3G";
        private String FORCE3G_SWITCH = "SwitchForce3G";
        private String DISABLE_BACKUP = "SystemTypeBackup";
        private String SYSTEM_TYPES_KEY = @"Software\OEM\Cellular\CellularAPI";
        private String SYSTEM_TYPES_KEY_BLUE = @"Software\Microsoft\Cellular\MVSettings\IMSISpecific\Default\General";
        private String SYSTEM_TYPES_NAME = "DisableSystemTypeSupport";
        private String MS_CELLULAR_CUSTOMIZATION_KEY = @"Software\Microsoft\Connectivity\CellUXOEMConfigurable";
        private String MS_CELLULAR_CUSTOMIZATION_KEY_BLUE = @"Software\Microsoft\Cellular\MVSettings\IMSISpecific\Default\CellUX";
        private String HIDE_HIGHEST_CONNECTION_SPEED = "HideHighestSpeed";
        private String LIFETIME_COUNTER_KEY = @"Software\OEM\Nokia\lifetimecounter";
        private String COUNTER_VALUE = "CounterValue";
        private String ENABLED = "Enabled";
        private string VOLTE_STATUS_KEY = @"Software\OEM\Nokia\multivariant";
        private string VOLTE_STAT = "VoLTEIMSStatus";
        /// <summary>
        /// _mainPageData must exist before InitUiccData runs, because the callbacks it subscribes
        /// and the later refresh methods write to MainPageData.
        /// </summary>
        public CMainViewModel()
        {
            App.Log("CMainViewModel");
            _mainPageData = new CMainPageData();
            InitForce3G();
            InitUiccData();
        }

        /// <summary>
        /// Seeds SwitchForce3G with 0 only when the value is missing, so a stored user choice
        /// survives a restart and later reads of the switch find a value. Nothing happens when
        /// App.Native is null.
        /// </summary>
        private void InitForce3G()
        {
            App.Log("InitForce3G");
            if (null != App.Native && !App.Native.RegistryValueExists(NETWORK_SETTINGS_KEY, FORCE3G_SWITCH))
            {
                App.Native.SetRegistryValue(NETWORK_SETTINGS_KEY, FORCE3G_SWITCH, 0);
            }
        }

        private CMainPageData _mainPageData;
        /// <summary>
        /// This field is public and InitUiccData assigns it directly, so that assignment raises no
        /// property-change notification. Only the CallSettingsPageData setter notifies.
        /// </summary>
        public CCallSettingsPageData _CallSettingsPageData;

        /// <summary>
        /// Set only when GetInfo or the retry path finds slot 1 active. While false, each
        /// initialization-done callback runs GetInfo again, and a slot 2 removal does not save
        /// ICCIDs.
        /// </summary>
        private bool Uicc1Initialized;

        /// <summary>
        /// The setter notifies only when a different reference is assigned. Changes made inside the
        /// same object are left to that object's own notifications.
        /// </summary>
        public CMainPageData MainPageData
        {
            get
            {
                return this._mainPageData; 
            }
            set
            {
                if (this._mainPageData != value)
                {
                    this._mainPageData = value;
                    this.NotifyPropertyChanged("MainPageData");
                }
            }
        }

        public CCallSettingsPageData CallSettingsPageData
        {
            get
            {
                return this._CallSettingsPageData;
            }
            set
            {
                if (this._CallSettingsPageData != value)
                {
                    this._CallSettingsPageData = value;
                    this.NotifyPropertyChanged("CallSettingsPageData");
                }
            }
        }

        private event Action<int, int> uiccSlotChanged;
        
        /// <summary>
        /// Public add and remove accessors that pass handlers to the private uiccSlotChanged
        /// delegate, which OnUiccSlotStateChanged invokes on the dispatcher thread.
        /// </summary>
        public event Action<int, int> UiccSlotChanged
        {
            add
            {
                this.uiccSlotChanged += value;
            }
            remove
            {
                this.uiccSlotChanged -= value;
            }
        }
        /// <summary>
        /// Both events are raised only from SaveLastSIMICCID. They fire when the second slot
        /// exists, a SIM has changed or been removed, and the stored Smart DualSIM value is 1, 2 or
        /// 3.
        /// </summary>
        public event EventHandler PromptUserForSIMChanges;
        public event EventHandler PromptUserForSIMRemoval;

        /// <summary>
        /// Native callback for a slot state change. All work, including the subscriber call, is
        /// queued on the UI dispatcher so the bound page data is changed on the UI thread. External
        /// subscribers run before the page data is updated.
        /// </summary>
        private void OnUiccSlotStateChanged(int slotNumber, int slotState)
        {
            App.Log("OnUiccSlotStateChanged");
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (null != this.uiccSlotChanged)
                {
                    this.uiccSlotChanged(slotNumber, slotState);
                }
                // Any slot number other than 1 is handled as the second slot. Such a report also
                // marks the second slot as existing in both data objects and refreshes the Smart
                // DualSIM panel, whatever the reported state.
                if (slotNumber == 1)
                {
                    if (slotState == (int)UiccSlotState.Inactive)
                    {
                        // For slot 1 only the inactive state sets a subtitle. In the active case
                        // the friendly name is filled in later by GetInfo.
                        CallSettingsPageData.Uicc1Inserted = false;
                        CallSettingsPageData.Uicc1SubString = AppResources.NwwpNetworkSIMCardNotInsertTextText;
                    }
                    else
                    {
                        CallSettingsPageData.Uicc1Inserted = true;
                    }
                }
                else
                {
                    CallSettingsPageData.UiccSlot2Exists = true;
                    MainPageData.IsUiccSlot2Exist = true;
                    App.gViewModel.RefreshSmartDualSIMPanel();
                    if (slotState == (int)UiccSlotState.Inactive)
                    {
                        CallSettingsPageData.Uicc2Inserted = false;
                        CallSettingsPageData.Uicc2SubString = AppResources.NwwpNetworkSIMCardNotInsertTextText;
                        CallSettingsPageData.IsUpdatingUicc2 = false;
                        // Saving with an empty second ICCID lets SaveLastSIMICCID compare it with
                        // the stored one and set the removal flag. This is skipped until slot 1
                        // data has been read, so the first ICCID is not saved empty.
                        if (this.Uicc1Initialized)
                        {
                            this.SaveLastSIMICCID(CallSettingsPageData.ICCID1, string.Empty);
                        }
                    }
                    else
                    {
                        CallSettingsPageData.Uicc2Inserted = true;
                        CallSettingsPageData.Uicc2SubString = "";
                        CallSettingsPageData.IsUpdatingUicc2 = true;
                    }
                }
            });
        }
        
        /// <summary>
        /// Marks OEM cellular initialization as succeeded and fetches SIM details once. After
        /// GetInfo has found slot 1 active, later done callbacks do not fetch again. The GetInfo
        /// task is started and not awaited.
        /// </summary>
        private void OnUiccInitializationDone()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                App.gViewModel.MainPageData.OemCellularInitializationSucceeded = true;
                App.Log("OnUiccInitializationDone");
                if (false == this.Uicc1Initialized)
                {
                    GetInfo();
                }
            });
        }

        private void OnUiccInfoFailedCallBack()
        {
            // The flag is bound data, so it is set on the dispatcher, before the retry.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                App.gViewModel.MainPageData.OemCellularInitializationSucceeded = false;
                // The retry reads the smaller OperatorUiccData set through GetUiccData, which
                // fills only ICCID, SPN, language data and friendly name.
                GetInfoAfterFailedCallBack();
            });
        }

        /// <summary>
        /// Clears the data flag on the dispatcher. RefreshCallSettingsPanel copies that flag into
        /// CallSettingsButtonEnabled, so a failure here disables the call settings button on the
        /// next refresh.
        /// </summary>
        private static void OnUiccDataFailedCallBack()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => App.gViewModel.MainPageData.UiccDataInitializationSucceeded = false);
        }

        /// <summary>
        /// The page data object is created before the handlers are attached and before
        /// initialization starts, so neither the callbacks nor InitStrings find it null.
        /// </summary>
        private void InitUiccData()
        {
            App.Log("InitUiccData");
            this._CallSettingsPageData = new CCallSettingsPageData();
            App.uiccInfoPrt.OnUiccSlotStateChanged += this.OnUiccSlotStateChanged;
            App.uiccInfoPrt.OnUiccInitializationDone += this.OnUiccInitializationDone;
            App.uiccInfoPrt.OnUiccInfoFailed += this.OnUiccInfoFailedCallBack;
            App.uiccInfoPrt.OnUiccDataFailed += OnUiccDataFailedCallBack;
            this.DoCellUtilPrtInit();
        }


        /// <summary>
        /// Starts the native component only once per process. App.prtInitialized is shared, so a
        /// second view model instance skips this whole block and initializes nothing.
        /// </summary>
        private async void DoCellUtilPrtInit()
        {
            NetworkPlusCellUtilInterface networkplusutilPrt;

            if( false == App.prtInitialized )
            {
                networkplusutilPrt = App.uiccInfoPrt;
                // The flag is set before the await so that a second call made while
                // InitializeAsync is still running does not start another initialization.
                App.prtInitialized = true;
                // InitStrings runs before InitializeAsync and reads the FWDB version straight from
                // the component.
                this.InitStrings();

                // Only the result code is logged. The SIM data itself comes later through the
                // OnUiccInitializationDone or failure callbacks.
                int Result = await networkplusutilPrt.InitializeAsync();

                App.Log(string.Format("MainViewModel: InitializeAsync, res:{0}", Result));
            }
        }

        /// <summary>
        /// Fallback reader used after an info failure. It fills the same slot fields that GetInfo
        /// fills, but from the reduced data set, then updates the tile title and runs the ICCID
        /// comparison.
        /// </summary>
        private async Task GetInfoAfterFailedCallBack()
        {
            App.Log("GetInfoAfterFailedCallBack");
            if (null != App.uiccInfoPrt)
            {
                IList<OperatorUiccData> UiccInfo = await App.uiccInfoPrt.GetUiccData();

                foreach (var data in UiccInfo)
                {
                    if (1 == data.UiccSlotNumber)
                    {
                        App.Log("GetInfoAfterFailedCallBack for Slot1");
                        if (data.SlotState == UiccSlotState.Active)
                        {
                            App.Log("GetInfoAfterFailedCallBack for Slot1 if Active");

                            CallSettingsPageData.ICCID1 = data.ICCID;
                            CallSettingsPageData.SPN1 = data.SPN;
                            CallSettingsPageData.PREFLANG_1 = data.UICCData;
                            // The friendly name comes first and the SPN is the fallback. When both
                            // are empty, the name from before is kept.
                            if (!String.IsNullOrEmpty(data.UiccFriendlyName))
                            {
                                CallSettingsPageData.Uicc1FriendlyName = data.UiccFriendlyName;
                            }
                            else if (!String.IsNullOrEmpty(data.SPN))
                            {
                                CallSettingsPageData.Uicc1FriendlyName = data.SPN;
                            }

                            // The subtitle copies the friendly name as it stands after the
                            // fallback, which may be a name left from an earlier read.
                            CallSettingsPageData.Uicc1SubString = CallSettingsPageData.Uicc1FriendlyName;
                            Uicc1Initialized = true;
                        }
                    }
                    else if (2 == data.UiccSlotNumber)
                    {
                        App.Log("GetInfoAfterFailedCallBack for Slot2");
                        if (data.SlotState == UiccSlotState.Active)
                        {
                            App.Log("GetInfoAfterFailedCallBack for Slot2 if Active");
                            CallSettingsPageData.Uicc2Inserted = true;
                            CallSettingsPageData.ICCID2 = data.ICCID;
                            CallSettingsPageData.SPN2 = data.SPN;
                            CallSettingsPageData.PREFLANG_2 = data.UICCData;

                            if (!String.IsNullOrEmpty(data.UiccFriendlyName))
                            {
                                CallSettingsPageData.Uicc2FriendlyName = data.UiccFriendlyName;
                            }
                            else if (!String.IsNullOrEmpty(data.SPN))
                            {
                                CallSettingsPageData.Uicc2FriendlyName = data.SPN;
                            }

                            CallSettingsPageData.Uicc2SubString = CallSettingsPageData.Uicc2FriendlyName;
                            CallSettingsPageData.IsUpdatingUicc2 = false;
                        }
                    }
                }
                App.Log("GetInfoAfterFailedCallBack done");
                // The tile title depends on UiccSlot2Exists, and the ICCID comparison needs both
                // ICCIDs, so both run only after every slot has been processed.
                this.SetSubtitle();
                this.SaveLastSIMICCID(CallSettingsPageData.ICCID1, CallSettingsPageData.ICCID2);
            }
        }

        /// <summary>
        /// Main reader called once initialization is done. For each active slot it copies the full
        /// SIM record into the page data. Inactive slots are skipped and keep their earlier values.
        /// It then reads the data SIM mode, sets the tile title and compares ICCIDs.
        /// </summary>
        private async Task GetInfo()
        {
            App.Log("GetInfo");
            if (null != App.uiccInfoPrt)
            {
                IList<OperatorUiccInfo> UiccInfo = await App.uiccInfoPrt.GetUiccInfoAsync();
 
                foreach (var data in UiccInfo)
                {
                    if (1 == data.UiccSlotNumber)
                    {
                        App.Log("GetInfo for Slot1");
                        if (data.SlotState == UiccSlotState.Active)
                        {
                            App.Log("GetInfo for Slot1 if Active");

                            CallSettingsPageData.IMSI1 = data.IMSI;
                            CallSettingsPageData.ICCID1 = data.ICCID;
                            CallSettingsPageData.MCC1 = data.MCC;
                            // The MNC is padded from the IMSI, because the native data may give
                            // the MNC without its leading zero.
                            CallSettingsPageData.MNC1 = this.AddMNCMissingZeros(data.MNC, data.IMSI);
                            CallSettingsPageData.SPN1 = data.SPN;
                            CallSettingsPageData.PNN1 = data.PNN;
                            CallSettingsPageData.GID1_1 = data.GID1;
                            CallSettingsPageData.PREFLANG_1 = data.PREF_LANG;

                            // The language indication is preferred and the language preference is
                            // the fallback. When both are empty, the earlier value stays.
                            if (!String.IsNullOrEmpty(data.LANG_INDICATION))
                            {
                                CallSettingsPageData.LANGINDICATION_1 = data.LANG_INDICATION;
                            }
                            else if (!String.IsNullOrEmpty(data.LANG_PREF))
                            {
                                CallSettingsPageData.LANGINDICATION_1 = data.LANG_PREF;
                            }

                            CallSettingsPageData.Uicc1Locked = (uint)data.PinLockState;
                            CallSettingsPageData.Uicc1FriendlyName = data.UiccFriendlyName;
                            CallSettingsPageData.Uicc1SubString = data.UiccFriendlyName;
                            // A lock state of 2 replaces the friendly name in the subtitle with
                            // the "not operational" text. The friendly name field itself keeps the
                            // SIM's name.
                            if (2 == CallSettingsPageData.Uicc1Locked)
                            {
                                CallSettingsPageData.Uicc1SubString = AppResources.NwwpNetworkSIMCardNotOperationalTextText;
                            }
                            Uicc1Initialized = true;
                        }
                    }
                    else if (2 == data.UiccSlotNumber)
                    {
                        App.Log("GetInfo for Slot2");
                        if (data.SlotState == UiccSlotState.Active)
                        {
                            App.Log("GetInfo for Slot2 if Active");
                            CallSettingsPageData.Uicc2Inserted = true;
                            CallSettingsPageData.IMSI2 = data.IMSI;
                            CallSettingsPageData.ICCID2 = data.ICCID;
                            CallSettingsPageData.MCC2 = data.MCC;
                            CallSettingsPageData.MNC2 = this.AddMNCMissingZeros(data.MNC, data.IMSI);
                            CallSettingsPageData.SPN2 = data.SPN;
                            CallSettingsPageData.PNN2 = data.PNN;
                            CallSettingsPageData.GID1_2 = data.GID1;
                            CallSettingsPageData.PREFLANG_2 = data.PREF_LANG;

                            if (!String.IsNullOrEmpty(data.LANG_INDICATION))
                            {
                                CallSettingsPageData.LANGINDICATION_2 = data.LANG_INDICATION;
                            }
                            else if (!String.IsNullOrEmpty(data.LANG_PREF))
                            {
                                CallSettingsPageData.LANGINDICATION_2 = data.LANG_PREF;
                            }

                            CallSettingsPageData.Uicc2Locked = (uint)data.PinLockState;
                            CallSettingsPageData.Uicc2FriendlyName = data.UiccFriendlyName;
                            CallSettingsPageData.Uicc2SubString = data.UiccFriendlyName;
                            if (2 == CallSettingsPageData.Uicc2Locked)
                            {
                                CallSettingsPageData.Uicc2SubString = AppResources.NwwpNetworkSIMCardNotOperationalTextText;
                            }
                            CallSettingsPageData.IsUpdatingUicc2 = false;
                        }
                    }
                }
                App.Log("GetInfo done");
                // The data SIM mode is read after the slot loop, so it is fetched once however
                // many slots were reported.
                CallSettingsPageData.DataSIMMode = await App.uiccInfoPrt.GetDataSIMConnectionSpeed();
                this.SetSubtitle();
                this.SaveLastSIMICCID(CallSettingsPageData.ICCID1, CallSettingsPageData.ICCID2);
            }
        }

        /// <summary>
        /// Adds a leading zero when the IMSI digit after the three-digit MCC is '0' but the MNC
        /// does not start with '0'. Example: IMSI "310012345678901" has '0' at index 3 and MNC
        /// "12", so the result is "012". An MNC that already starts with '0', or an empty input, is
        /// returned unchanged.
        /// </summary>
        private string AddMNCMissingZeros(string MNC, string IMSI)
        {
            String mnc = MNC;
            if (!String.IsNullOrEmpty(MNC) && !String.IsNullOrEmpty(IMSI) && (IMSI.ElementAt(3) == '0') && (MNC.ElementAt(0) != '0'))
            {
                mnc = "0" + MNC;
            }

            return mnc;
        }

        /// <summary>
        /// Compares the current ICCIDs with the ones the native component stored before. This works
        /// only when a second slot exists. A new non-empty ICCID sets DifferentSIMxInUse and is
        /// written back. An empty one sets the removed flag, which this method never clears.
        /// RefreshCallSettingsPanel runs in every case.
        /// </summary>
        private void SaveLastSIMICCID(String SIM1, String SIM2)
        {
            App.Log("SaveLastSIMICCID");
            if (CallSettingsPageData.UiccSlot2Exists)
            {
                String PrevSIM1 = App.uiccInfoPrt.ReadPreviousICCID(1);
                String PrevSIM2 = App.uiccInfoPrt.ReadPreviousICCID(2);

                // The comparison uses ordinal string equality, so a stored null and an empty
                // current value count as different and lead to the removed branch.
                if (PrevSIM1 != SIM1)
                {
                    if (false == String.IsNullOrEmpty(SIM1))
                    {
                        CallSettingsPageData.DifferentSIM1InUse = true;
                        // Only a non-empty new ICCID is written, so a removal leaves the old ICCID
                        // stored, and the removal is reported again on each later call.
                        App.uiccInfoPrt.WriteCurrentICCIDToRegistry(SIM1, 1);
                    }
                    else
                    {
                        CallSettingsPageData.PreviouslyUsedSIM1InSDIsRemoved = true;
                    }
                }
                else
                {
                    CallSettingsPageData.DifferentSIM1InUse = false;
                }

                if (PrevSIM2 != SIM2)
                {
                    if (false == String.IsNullOrEmpty(SIM2))
                    {
                        CallSettingsPageData.DifferentSIM2InUse = true;
                        App.uiccInfoPrt.WriteCurrentICCIDToRegistry(SIM2, 2);
                    }
                    else
                    {
                        CallSettingsPageData.PreviouslyUsedSIM2InSDIsRemoved = true;
                    }
                }
                else
                {
                    CallSettingsPageData.DifferentSIM2InUse = false;
                }
                // Change and removal are checked separately, so one call can raise both prompts
                // when one slot has a new SIM and the other is empty.
                if (CallSettingsPageData.DifferentSIM1InUse || CallSettingsPageData.DifferentSIM2InUse)
                {
                    //Check Smart DualSIM value
                    int value = App.uiccInfoPrt.ReadSmartDualFromRegistry();
                    // Only stored Smart DualSIM values 1 through 3 lead to a prompt. Zero,
                    // negative values and 4 or more are silent.
                    if (0 < value && 4 > value)
                    {
                        //Call SmartDualSIMChange dialog
                        if (null != this.PromptUserForSIMChanges)
                        {
                            this.PromptUserForSIMChanges(this, new EventArgs());
                        }
                    }
                }
                if (CallSettingsPageData.PreviouslyUsedSIM1InSDIsRemoved || CallSettingsPageData.PreviouslyUsedSIM2InSDIsRemoved)
                {
                    //Check Smart DualSIM value
                    int value = App.uiccInfoPrt.ReadSmartDualFromRegistry();
                    if (0 < value && 4 > value)
                    {
                        //Call SmartDualSIMRemove dialog
                        if (null != this.PromptUserForSIMRemoval)
                        {
                            this.PromptUserForSIMRemoval(this, new EventArgs());
                        }
                    }
                }
            }
            // Runs even when no second slot exists, so every SIM data read ends by refreshing the
            // call settings panel.
            RefreshCallSettingsPanel();
        }

        /// <summary>
        /// Sets the title of the first entry in ShellTile.ActiveTiles. Dual-SIM devices get the
        /// localized dual-SIM string, and others get a fixed resource-reference string.
        /// </summary>
        public void SetSubtitle()
        {
            var tile = ShellTile.ActiveTiles.FirstOrDefault();
            String str = "";

            if (App.gViewModel.CallSettingsPageData.UiccSlot2Exists)
            {
                str = AppResources.AppTileStringDualSIM;
            }
            else
            {
                str = "@AppResLib.dll,-200";
            }
            var newtile = new FlipTileData { Title = str };
            tile.Update(newtile);
        }
        
        /// <summary>
        /// Builds the operator database version text. It uses the part of the localized template
        /// before "{0}", appends the firmware database version, then appends the app database
        /// version, which is set to empty here. FWDB visibility follows whether the firmware
        /// version is empty.
        /// </summary>
        private void InitStrings()
        {
            CallSettingsPageData.FWDBVersion = App.uiccInfoPrt.GetFWDBVersion();
            if (!String.IsNullOrEmpty(CallSettingsPageData.FWDBVersion))
            {
                CallSettingsPageData.FWDBVisibility = Visibility.Visible;
            }
            else
            {
                CallSettingsPageData.FWDBVisibility = Visibility.Collapsed;
            }
            CallSettingsPageData.APPDBVersion = "";
            String s = AppResources.NwwpNetworkOperatorDatabaseVersion;
            string[] str = null;
            // As a regex, \{0} matches the literal text "{0}". So str[0] is the template text
            // before that placeholder, and str[1] is the text after it.
            str = System.Text.RegularExpressions.Regex.Split(s, @"\{0}");
            CallSettingsPageData.OperatorInfoVersion = str[0];
            str = System.Text.RegularExpressions.Regex.Split(str[1], @"\{1}");

            CallSettingsPageData.OperatorInfoVersion = CallSettingsPageData.OperatorInfoVersion + CallSettingsPageData.FWDBVersion;
            CallSettingsPageData.OperatorInfoVersion = CallSettingsPageData.OperatorInfoVersion + CallSettingsPageData.APPDBVersion;
        }

        /// <summary>
        /// Resets both forwarding selection lists to the "select" placeholder plus the two fixed
        /// options, and clears all four selection indexes. It then marks the controls as
        /// initialized so refreshPhoneNumberControls does not rebuild them.
        /// </summary>
        public void InitializePhoneNumberControls()
        {
            CallSettingsPageData.PhoneNbrSelectList1 = new ObservableCollection<String>();
            CreatePhoneNumberSelectionList1(AppResources.NwwpNetworkSelectText);
            CallSettingsPageData.PhoneNbrSelectList2 = new ObservableCollection<String>();
            CreatePhoneNumberSelectionList2(AppResources.NwwpNetworkSelectText);
            CallSettingsPageData.PhoneNbrSelectListIndex1 = NetworkSettingConstants.INDEX_NO_SELECTION;
            CallSettingsPageData.PhoneNbrSelectListIndex2 = NetworkSettingConstants.INDEX_NO_SELECTION;
            CallSettingsPageData.PhoneNbrPageSelectListIndex1 = NetworkSettingConstants.INDEX_NO_SELECTION;
            CallSettingsPageData.PhoneNbrPageSelectListIndex2 = NetworkSettingConstants.INDEX_NO_SELECTION;

            CallSettingsPageData.PhoneNumberControlsInitialized = true;
        }

        /// <summary>
        /// For each inserted SIM that has a number saved in isolated storage under its ICCID, it
        /// sets that number and rebuilds the list so the first item is the matching contact name or
        /// the raw number. This method is async void, so callers continue before the contact
        /// lookups finish.
        /// </summary>
        public async void refreshPhoneNumberControls()
        {
            if (false == CallSettingsPageData.PhoneNumberControlsInitialized)
            {
                this.InitializePhoneNumberControls();
            }

            if (CallSettingsPageData.Uicc1Inserted)
            {
                var store = IsolatedStorageSettings.ApplicationSettings;
                // With no saved number for the ICCID, the list keeps its current first item, which
                // is the "select" placeholder after initialization.
                if (store.Contains(CallSettingsPageData.ICCID1))
                {
                    CallSettingsPageData.Uicc1Number = (string)store[CallSettingsPageData.ICCID1];

                    var optionalInfo = await this.ResolveNumber(string.Empty, CallSettingsPageData.Uicc1Number);
                    // ResolveNumber sets Name to the number itself when no contact matches, so the
                    // else branch runs only when the resolved name is empty.
                    if (optionalInfo.Name.Length > 0)
                    {
                        CallSettingsPageData.PhoneNbrSelectList1.Clear();
                        CreatePhoneNumberSelectionList1(optionalInfo.Name);
                    }
                    else
                    {
                        CallSettingsPageData.PhoneNbrSelectList1.Clear();
                        CreatePhoneNumberSelectionList1(CallSettingsPageData.Uicc1Number);
                    }
                }
            }
            if (CallSettingsPageData.Uicc2Inserted)
            {
                var store = IsolatedStorageSettings.ApplicationSettings;
                if (store.Contains(CallSettingsPageData.ICCID2))
                {
                    CallSettingsPageData.Uicc2Number = (string)store[CallSettingsPageData.ICCID2];

                    var optionalInfo = await this.ResolveNumber(string.Empty, CallSettingsPageData.Uicc2Number);
                    if (optionalInfo.Name.Length > 0)
                    {
                        CallSettingsPageData.PhoneNbrSelectList2.Clear();
                        CreatePhoneNumberSelectionList2(optionalInfo.Name);
                    }
                    else
                    {
                        CallSettingsPageData.PhoneNbrSelectList2.Clear();
                        CreatePhoneNumberSelectionList2(CallSettingsPageData.Uicc2Number);
                    }
                }
            }
        }

        /// <summary>
        /// Each list always holds three items in this order: the current choice or placeholder,
        /// "select contact" and "enter number". Code that reads the selection indexes depends on
        /// this order.
        /// </summary>
        private void CreatePhoneNumberSelectionList1(String firstItem)
        {
            CallSettingsPageData.PhoneNbrSelectList1.Add(firstItem);
            CallSettingsPageData.PhoneNbrSelectList1.Add(AppResources.NwwpNetworkForwardCallViewOptionSelectContactText);
            CallSettingsPageData.PhoneNbrSelectList1.Add(AppResources.NwwpNetworkForwardCallViewOptionEnterNumberText);
        }

        private void CreatePhoneNumberSelectionList2(String firstItem)
        {
            CallSettingsPageData.PhoneNbrSelectList2.Add(firstItem);
            CallSettingsPageData.PhoneNbrSelectList2.Add(AppResources.NwwpNetworkForwardCallViewOptionSelectContactText);
            CallSettingsPageData.PhoneNbrSelectList2.Add(AppResources.NwwpNetworkForwardCallViewOptionEnterNumberText);
        }

        /// <summary>
        /// Turns the event-based contacts search into a Task. An empty or whitespace number
        /// completes at once with a default ForwardingOption. Otherwise the search runs on the
        /// dispatcher, and the first SearchCompleted result completes the task.
        /// </summary>
        public Task<ForwardingOption> ResolveNumber(string displayName, string number)
        {
            var tcs = new TaskCompletionSource<ForwardingOption>();
            var contacts = new Contacts();

            if(string.IsNullOrWhiteSpace(number))
            {
                tcs.SetResult(new ForwardingOption());
                return tcs.Task;
            }

            // The handler may see more than one SearchCompleted call. The IsCompleted check keeps
            // SetResult from being called twice.
            EventHandler<ContactsSearchEventArgs> captureResults = (o, e) =>
                {
                    // Stop capturing results if the Task is already completed
                    if (tcs.Task.IsCompleted)
                        return;

                    var result = new ForwardingOption()
                    {
                        Name = displayName,
                        Number = this.CleanupNumber(ref number),
                        NumberKind = string.Empty,
                    };

                    foreach (var contact in e.Results)
                    {
                        // With no display name, every contact returned is checked. With one, only
                        // contacts whose display name matches it exactly are checked.
                        if (string.IsNullOrWhiteSpace(displayName) || contact.DisplayName.Equals(displayName))
                        {
                            foreach (var phoneNumber in contact.PhoneNumbers)
                            {
                                var pn = phoneNumber.PhoneNumber;
                                var cn = this.CleanupNumber(ref pn);
                                // The raw search number is passed here, and IsSameNumber cleans
                                // both sides itself.
                                if (this.IsSameNumber(cn, number))
                                {
                                    result.Name = contact.DisplayName;
                                    result.NumberKind = NumberKindLabel(phoneNumber.Kind);
                                    break;
                                }
                            }
                        }
                        // The search stops at the first contact with a match whose kind has a
                        // label. A match of an unlabeled kind sets the name but leaves NumberKind
                        // empty, so later contacts can still override it.
                        if (!string.IsNullOrWhiteSpace(result.NumberKind))
                            break; // Found a match
                    }
                    // When no name was found, the cleaned number becomes the display name. When
                    // displayName was passed in and nothing matched, that name is kept.
                    if (string.IsNullOrWhiteSpace(result.Name))
                    {
                        if (App.IsRightToLeft())
                        {
                            // U+200E, the left-to-right mark, is put in front so the digits keep
                            // their order in a right-to-left layout.
                            string strLRM = '\u200E'.ToString();
                            result.Name = strLRM + result.Number;
                        }
                        else
                        {
                            result.Name = result.Number;
                        }
                        result.NumberKind = string.Empty;
                    }

                    tcs.SetResult(result);
                };

            contacts.SearchCompleted += captureResults;

            // Removes the handler once the task completes, so the Contacts object no longer calls
            // into this closure.
            tcs.Task.ContinueWith(t => contacts.SearchCompleted -= captureResults);

            // SearchAsync is queued on the dispatcher after the handler is attached, so no result
            // can come in before the handler is in place.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                contacts.SearchAsync(number, FilterKind.PhoneNumber, null);
            });

            return tcs.Task;
        }

        /// <summary>
        /// Keeps digits, plus a '+' only while nothing has been kept yet. Example: "+1 (555)
        /// 123-4567" gives "+15551234567", while "0+12" gives "012". The ref argument is only read,
        /// never changed.
        /// </summary>
        public string CleanupNumber(ref string number)
        {
            var sb = new System.Text.StringBuilder();

            for (int i = 0; i < number.Length; ++i)
            {
                if (char.IsDigit(number[i]) || (number[i] == '+' && sb.Length == 0))
                    sb.Append(number[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Two blank numbers match and one blank number never matches. Cleaned numbers that both
        /// have a leading '+', or both lack one, must be equal in full. Otherwise only the trailing
        /// digits are compared.
        /// </summary>
        public bool IsSameNumber(string number1, string number2)
        {
            if (string.IsNullOrWhiteSpace(number1) && string.IsNullOrWhiteSpace(number2))
                return true;

            if (string.IsNullOrWhiteSpace(number1) || string.IsNullOrWhiteSpace(number2))
                return false;

            string n1 = this.CleanupNumber(ref number1);
            string n2 = this.CleanupNumber(ref number2);

            if ((n1.StartsWith("+") && n2.StartsWith("+")) ||
                (!n1.StartsWith("+") && !n2.StartsWith("+")))
            {
                return n1.Equals(n2);
            }

            // In cases where one number has its area code and the other doesn't, so both can be used
            int count = Math.Min(n1.Length, n2.Length) - 1;
            // Example: "+441234567890" (13 chars) and "01234567890" (11 chars) give count 10. Both
            // end in "1234567890", so they match.
            n1 = n1.Substring(n1.Length - count);
            n2 = n2.Substring(n2.Length - count);

            return n1.Equals(n2);
        }

        /// <summary>
        /// Maps the five listed contact number kinds to localized labels. Any other kind gives an
        /// empty string, which ResolveNumber treats as "no labeled match yet".
        /// </summary>
        public static string NumberKindLabel(PhoneNumberKind kind)
        {
            switch (kind)
            {
                case PhoneNumberKind.Company:
                    return AppResources.NwwpNetworkForwardCallTypeCompanyText;
                case PhoneNumberKind.Home:
                    return AppResources.NwwpNetworkForwardCallTypeHomeText;
                case PhoneNumberKind.Mobile:
                    return AppResources.NwwpNetworkForwardCallTypeMobileText;
                case PhoneNumberKind.Pager:
                    return AppResources.NwwpNetworkForwardCallTypePagerText;
                case PhoneNumberKind.Work:
                    return AppResources.NwwpNetworkForwardCallTypeWorkText;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Shows or hides the femtocell search panel from the HideFemtocellSearch registry value.
        /// When the value or App.Native is missing, the visibility is left as it is.
        /// </summary>
        public void RefreshFemtocellSearch()
        {
            App.Log("MainPage: Refresh FemtocellSearch");
            if (null == App.Native || false == App.Native.RegistryValueExists(NETWORK_SETTINGS_KEY, HIDE_FEMTOCELL_SEARCH))
            {
                return;
            }

            // Only the value 1 hides the panel. Every other stored value shows it.
            MainPageData.ShowFemtocellSearchPanel = 1 == App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, HIDE_FEMTOCELL_SEARCH) ? Visibility.Collapsed : Visibility.Visible;

        }

        public void SetFemtoCellSearchEnabled(bool value)
        {
            MainPageData.IsFemtoCellSearchEnabled = value;
        }

        /// <summary>
        /// The panel is visible only when Enabled equals 1. When Enabled is absent, the earlier
        /// visibility stays. The counter text is refreshed only while the panel is visible.
        /// </summary>
        public void RefreshVoiceCallCounterPannel()
        {
            App.Log("MainViewModel: Refresh VoiceCallCounterPanel");
            if ( null != App.Native && App.Native.RegistryValueExists(LIFETIME_COUNTER_KEY, ENABLED) )
            {
                MainPageData.VoiceCallCounterPanelVisible = 1 == App.Native.GetRegistryValue(LIFETIME_COUNTER_KEY, ENABLED) ? Visibility.Visible : Visibility.Collapsed;
            }

            if ( Visibility.Visible == MainPageData.VoiceCallCounterPanelVisible && null != App.Native && App.Native.RegistryValueExists(LIFETIME_COUNTER_KEY, COUNTER_VALUE))
            {
                TimeSpan ts = TimeSpan.FromSeconds(App.Native.GetRegistryValue(LIFETIME_COUNTER_KEY, COUNTER_VALUE));
                // The stored value is read as seconds. Hours are the floored total, so they can go
                // past 24 or 99. Example: 3725 gives "01:02:05", and 360000 gives "100:00:00".
                MainPageData.VoiceCounterText = Math.Floor(ts.TotalHours).ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
        }

        /// <summary>
        /// Same rule as the femtocell panel: nothing changes without App.Native or the
        /// HideCallSettings value, and only the value 1 hides the panel.
        /// </summary>
        public void RefreshCallSettingsPanelExists()
        {
            App.Log("MainViewModel: Refresh CallSettingsPanel");

            if ( null == App.Native || !App.Native.RegistryValueExists(NETWORK_SETTINGS_KEY, HIDE_CALL_SETTINGS) )
            {
                return;
            }

            MainPageData.CallSettingsPanelVisible = 1 == App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, HIDE_CALL_SETTINGS) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Reads which connection-speed customization key to use from App.UseBlueRegisteryPath.
        /// Cellular settings are available unless HideHighestSpeed is 1, and stay unchanged when
        /// that value is absent. The call settings button follows the data initialization flag.
        /// </summary>
        public void RefreshCallSettingsPanel()
        {

            if (App.UseBlueRegisteryPath)
            {
                if (App.Native.RegistryValueExists(MS_CELLULAR_CUSTOMIZATION_KEY_BLUE, HIDE_HIGHEST_CONNECTION_SPEED))
                {
                    App.gViewModel.CallSettingsPageData.CellularSettingsAvailable = (1 != App.Native.GetRegistryValue(MS_CELLULAR_CUSTOMIZATION_KEY_BLUE, HIDE_HIGHEST_CONNECTION_SPEED)) ? true : false;
                }
            }
            else
            {
                if (App.Native.RegistryValueExists(MS_CELLULAR_CUSTOMIZATION_KEY, HIDE_HIGHEST_CONNECTION_SPEED))
                {
                    App.gViewModel.CallSettingsPageData.CellularSettingsAvailable = (1 != App.Native.GetRegistryValue(MS_CELLULAR_CUSTOMIZATION_KEY, HIDE_HIGHEST_CONNECTION_SPEED)) ? true : false;
                }
            }

            // Check if Uicc subsystem has been initialized.
            MainPageData.CallSettingsButtonEnabled = App.gViewModel.MainPageData.UiccDataInitializationSucceeded;

            // The phone number lists and the Smart DualSIM list apply only to dual-SIM devices.
            if (App.gViewModel.CallSettingsPageData.UiccSlot2Exists)
            {
                //initialize selection lists if needed
                this.refreshPhoneNumberControls();
                
               //initialize Smart DualSIM Settings list
                App.gViewModel.RefreshSmartDualSettingList();
            }

            // refreshPhoneNumberControls is not awaited, so this flag can be set before its
            // contact lookups finish.
            MainPageData.RefreshCallSettingPanelIsDone = true;
        }

        /// <summary>
        /// Sets IsVolteEnabled to true only when the VoLTE status value equals 1. When the value is
        /// absent, the earlier setting stays.
        /// </summary>
        public void IsVOLTEEnabled()
        {
            if (App.Native.RegistryValueExists(VOLTE_STATUS_KEY, VOLTE_STAT))
            {
                App.gViewModel.CallSettingsPageData.IsVolteEnabled = (1 == App.Native.GetRegistryValue(VOLTE_STATUS_KEY, VOLTE_STAT)) ? true : false;
            }
        }

        /// <summary>
        /// Returns whether the Force3G switch is on. The switch is hidden, and false is returned,
        /// when App.Native is null, HideForce3G is absent, or HideForce3G is non-zero. It is shown
        /// only when HideForce3G exists and is 0.
        /// </summary>
        public bool RefreshForce3G()
        {
            App.Log("MainViewModel: Refresh Force3G");
            bool hideSwitch = true;
            if (null != App.Native && App.Native.RegistryValueExists(NETWORK_SETTINGS_KEY, HIDE_FORCE3G))
            {
                hideSwitch = (0 != App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, HIDE_FORCE3G));
            }

            bool isChecked = false;
            if (hideSwitch)
            {
                MainPageData.Force3GSwitchVisible = Visibility.Collapsed;
            }
            else
            {
                // The stored switch value counts as on only when it equals 1.
                isChecked = App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, FORCE3G_SWITCH) == 1;
                MainPageData.IsForce3GSwitchChecked = isChecked;
                MainPageData.Force3GSwitchContent = isChecked ? AppResources.NwwpNetworkCallsCallWaitingOptionOnText : AppResources.NwwpNetworkCallsCallWaitingOptionOffText;
                MainPageData.Force3GSwitchVisible = Visibility.Visible;
            }
            return isChecked;
        }
        
        /// <summary>
        /// Applies a toggle of the Force3G switch. It returns false when the requested state
        /// matches the stored switch. Otherwise it rewrites the system-type value through
        /// SetForce3G, stores the new switch state and returns true. The switch label is updated
        /// before the comparison, so it follows the request even when nothing changes.
        /// </summary>
        public bool SetForce3GToggled(bool isChecked)
        {
            App.Log("MainViewModel: Force3G " + (isChecked ? "ON" : "OFF"));
            bool changed = false;
            MainPageData.Force3GSwitchContent = isChecked ? AppResources.NwwpNetworkCallsCallWaitingOptionOnText : AppResources.NwwpNetworkCallsCallWaitingOptionOffText;
            bool currentlyChecked = (null != App.Native) && (App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, FORCE3G_SWITCH) == 1);
            // When App.Native is null, the current state reads as off. A request to switch off
            // then returns without touching the registry.
            if (isChecked == currentlyChecked)
            {
                return changed;
            }
            if (isChecked)
            {
                int val = 0; 
                if (App.UseBlueRegisteryPath)
                {
                    val = App.Native.GetRegistryValue(SYSTEM_TYPES_KEY_BLUE, SYSTEM_TYPES_NAME);
                }
                else
                {
                    val = App.Native.GetRegistryValue(SYSTEM_TYPES_KEY, SYSTEM_TYPES_NAME);
                }

                // The bits of the current value under mask 28 are saved as a backup. They are then
                // cleared, and the bits of 20 are set. Example: 31 saves 28 and writes (31|28)^28
                // = 3, then 3|20 = 23.
                App.Native.SetRegistryValue(NETWORK_SETTINGS_KEY, DISABLE_BACKUP, (val & 28));
                val = ((val | 28) ^ 28) | 20;
                App.Native.SetForce3G(val);
                App.Native.SetRegistryValue(NETWORK_SETTINGS_KEY, FORCE3G_SWITCH, 1);
                changed = true;
            }
            else
            {
                // Turning off puts the saved bits back. Example: the current value is 23 and the
                // backup is 28. (23|28)^28 gives 3, and 3|28 gives 31, the value from before
                // Force3G was turned on.
                int val = App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, DISABLE_BACKUP) & 28;
                int tmp = 0;
                if (App.UseBlueRegisteryPath)
                {
                    tmp = App.Native.GetRegistryValue(SYSTEM_TYPES_KEY_BLUE, SYSTEM_TYPES_NAME);
                }
                else
                {
                    tmp = App.Native.GetRegistryValue(SYSTEM_TYPES_KEY, SYSTEM_TYPES_NAME);
                }
                tmp = ((tmp | 28) ^ 28) | val;
                App.Native.SetForce3G(tmp);
                App.Native.SetRegistryValue(NETWORK_SETTINGS_KEY, FORCE3G_SWITCH, 0);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Reads the stored switch directly. Only the value 1 counts as on.
        /// </summary>
        public bool GetForce3GRegistryValue()
        {
            return App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, FORCE3G_SWITCH) == 1;
        }

        /// <summary>
        /// Passes the native SMS encoding mode back through mode. The panel is shown only when the
        /// mode is zero or more and HideSMSEncoding exists and is 0. A missing value counts as
        /// hidden.
        /// </summary>
        public bool RefreshSMSEncodingPanelDataVisibility(ref int mode)
        {
            App.Log("MainViewModel: Refresh RefreshSMSEncodingPanelDataVisibility");
            mode = App.Native.GetMode();
            bool exists = App.Native.RegistryValueExists(NETWORK_SETTINGS_KEY, HIDE_SMS_ENCODING);
            int hideFlag = exists ? App.Native.GetRegistryValue(NETWORK_SETTINGS_KEY, HIDE_SMS_ENCODING) : 1;
            if ( mode < 0 || hideFlag != 0)
            {
                MainPageData.SmsSettingsPanelVisible = Visibility.Collapsed;
                return false;
            }
            MainPageData.SmsSettingsPanelVisible = Visibility.Visible;
            return true;
        }

        /// <summary>
        /// Sets the SMS panel visibility directly, without reading the registry or the mode.
        /// </summary>
        public void SetSmsSettingsPanelVisibility(Visibility visibility)
        {
            App.Log("MainViewModel: SetSmsSettingsPanelVisibility");
            MainPageData.SmsSettingsPanelVisible = visibility;
        }
    }
}
