// Stand-in for NetworkPlusCellularPRT, the phone's runtime component for SIM (UICC) data and
// per-SIM call settings: it reads the SIM slots, registry values and network of Device, and
// answers each request through its completion event before the request's task completes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cellular;
using SettingsPortingLib;

namespace NetworkPlusCellularPRT
{
    public enum SwPlatform { PlatformMainline, PlatformSBAW }
    public enum UiccSlotState { Active = 1, Inactive = 3 }
    public enum NetMode { RIL_NM_E_MODE_NETWORK_GSM = 1, RIL_NM_E_MODE_NETWORK_UMTS = 2, RIL_NM_E_MODE_NETWORK_LTE = 3 }

    public delegate void UiccSlotStateChangedHandler(int slotNumber, int slotState);
    public delegate void UiccEventHandler();

    public class OperatorUiccInfo
    {
        public int UiccSlotNumber { get; set; }
        public UiccSlotState SlotState { get; set; }
        public string IMSI { get; set; }
        public string ICCID { get; set; }
        public string MCC { get; set; }
        public string MNC { get; set; }
        public string SPN { get; set; }
        public string PNN { get; set; }
        public string GID1 { get; set; }
        public string PREF_LANG { get; set; }
        public string LANG_INDICATION { get; set; }
        public string LANG_PREF { get; set; }
        public string UiccFriendlyName { get; set; }
        public int PinLockState { get; set; }
    }

    public class OperatorUiccData
    {
        public int UiccSlotNumber { get; set; }
        public UiccSlotState SlotState { get; set; }
        public string ICCID { get; set; }
        public string SPN { get; set; }
        public string UICCData { get; set; }
        public string UiccFriendlyName { get; set; }
    }

    public class NetworkPlusCellUtilLogger
    {
        static readonly NetworkPlusCellUtilLogger instance = new NetworkPlusCellUtilLogger();
        public static NetworkPlusCellUtilLogger GetInstance() { return instance; }
        /// <summary>Whether the phone's diagnostic log is on (logging=1 in the device file).</summary>
        public static bool InfoPrintEnabled() { return Device.Setting("logging", "0") == "1"; }
        public void InfoPrint(string message) { Console.Error.WriteLine(message); }
    }

    public class NetworkPlusCellUtilInterface
    {
        const string NetworkPlusKey = @"Software\OEM\Nokia\NetworkPlus";
        static readonly string[] Reasons = { "", "all", "noreply", "busy", "unreachable" };
        readonly List<string> callerIdWhiteList = new List<string>();

        public NetworkPlusCellUtilInterface() { Device.Load(); }

        public event UiccSlotStateChangedHandler OnUiccSlotStateChanged;
        public event UiccEventHandler OnUiccInitializationDone;
        public event UiccEventHandler OnUiccInfoFailed;
        public event UiccEventHandler OnUiccDataFailed;

        public event NetworkCallWaitingEventHandler GetCallWaitingSettingsDataReady;
        public event NetworkEventHandler SetCallWaitingDone;
        public event NetworkCallForwardingEventHandler GetCallForwardingSettingsDataReady;
        public event NetworkEventHandler AddCallForwardingDone;
        public event NetworkEventHandler RemoveCallForwardingDone;
        public event NetworkEventHandler SetCallForwardingDone;

        public void SetSwPlatformValue(SwPlatform platform) { }

        static UiccSlotState StateOf(SimSlot slot)
        {
            return slot.Inserted ? (UiccSlotState)Enum.Parse(typeof(UiccSlotState), slot.State) : UiccSlotState.Inactive;
        }

        /// <summary>Reports each slot's state, then that the SIM data is ready or which reads failed.</summary>
        public Task<int> InitializeAsync()
        {
            return Task.Run(async () =>
            {
                await Task.Delay(int.Parse(Device.Setting("network.delay", "50")));
                foreach (SimSlot slot in Device.Slots.ToList())
                {
                    if (OnUiccSlotStateChanged != null) OnUiccSlotStateChanged(slot.Number, (int)StateOf(slot));
                    if (slot.RemovedAfter > 0) RemoveLater(slot);
                }
                bool infoFails = Device.Setting("uicc.info", "ok") == "fail";
                bool dataFails = Device.Setting("uicc.data", "ok") == "fail";
                if (dataFails && OnUiccDataFailed != null) OnUiccDataFailed();
                if (infoFails && OnUiccInfoFailed != null) OnUiccInfoFailed();
                if (!infoFails && OnUiccInitializationDone != null) OnUiccInitializationDone();
                return infoFails || dataFails ? 1 : 0;
            });
        }

        /// <summary>The card leaves its slot when the device file says: the slot reports the inactive state.</summary>
        void RemoveLater(SimSlot slot)
        {
            Task.Run(async () =>
            {
                await Task.Delay(slot.RemovedAfter);
                slot.Inserted = false;
                Device.Log("sim" + slot.Number + " removed");
                if (OnUiccSlotStateChanged != null) OnUiccSlotStateChanged(slot.Number, (int)UiccSlotState.Inactive);
            });
        }

        public Task<IList<OperatorUiccInfo>> GetUiccInfoAsync()
        {
            IList<OperatorUiccInfo> info = Device.Setting("uicc.info", "ok") == "fail" ? new List<OperatorUiccInfo>() :
                Device.Slots.Select(s => new OperatorUiccInfo
                {
                    UiccSlotNumber = s.Number, SlotState = StateOf(s), IMSI = s.Imsi, ICCID = s.Iccid, MCC = s.Mcc, MNC = s.Mnc, SPN = s.Spn,
                    PNN = s.Pnn, GID1 = s.Gid1, PREF_LANG = s.Language, LANG_INDICATION = s.Language, LANG_PREF = s.Language,
                    UiccFriendlyName = s.Name, PinLockState = s.Lock
                }).ToList();
            return Task.FromResult(info);
        }

        public Task<IList<OperatorUiccData>> GetUiccData()
        {
            IList<OperatorUiccData> data = Device.Setting("uicc.data", "ok") == "fail" ? new List<OperatorUiccData>() :
                Device.Slots.Select(s => new OperatorUiccData
                {
                    UiccSlotNumber = s.Number, SlotState = StateOf(s), ICCID = s.Iccid, SPN = s.Spn, UICCData = s.Language, UiccFriendlyName = s.Name
                }).ToList();
            return Task.FromResult(data);
        }

        public Task<NetMode> GetDataSIMConnectionSpeed()
        {
            return Task.FromResult((NetMode)Enum.Parse(typeof(NetMode), Device.Setting("datasim.mode", "RIL_NM_E_MODE_NETWORK_UMTS")));
        }

        /// <summary>Opens the OEM cellular layer again: 0 when it answers.</summary>
        public Task<int> ReInitializeOemCan() { return Task.FromResult(Device.Setting("oemcan", "ok") == "fail" ? 1 : 0); }

        public string RefreshFriendlyName(string iccid, int slot)
        {
            SimSlot sim = Device.Slots.FirstOrDefault(s => s.Number == slot);
            return sim != null && sim.Iccid == iccid ? sim.Name : "";
        }

        public string ReadPreviousICCID(int slot) { return Device.ReadRegistry(NetworkPlusKey, "ICCID" + slot) as string ?? ""; }
        public void WriteCurrentICCIDToRegistry(string iccid, int slot) { Device.WriteRegistry(NetworkPlusKey, "ICCID" + slot, iccid); }

        public int ReadSmartDualFromRegistry()
        {
            object value = Device.ReadRegistry(NetworkPlusKey, "SmartDualSIM");
            return value is int ? (int)value : 0;
        }

        public void WriteSmartDualInRegistry(int value) { Device.WriteRegistry(NetworkPlusKey, "SmartDualSIM", value); }

        public string GetFWDBVersion() { return Device.Setting("fwdb.version", ""); }

        /// <summary>Adds an app to the caller-ID whitelist; the device file's callerid.whitelist starts it.</summary>
        public void AddCallerIDWhiteList(string appGuid) { callerIdWhiteList.Add(appGuid); }

        public bool IsWhiteListed(string appGuid)
        {
            return callerIdWhiteList.Contains(appGuid) || Device.Setting("callerid.whitelist", "").Split(',').Contains(appGuid);
        }

        public void WriteCallerIDInfoToRegistry(string appName, string appGuid, int callStates, string uid)
        {
            string key = @"Software\OEM\Nokia\CallerID\" + appGuid;
            Device.WriteRegistry(key, "Name", appName);
            Device.WriteRegistry(key, "CallStates", callStates);
            Device.WriteRegistry(key, "UID", uid);
        }

        public void InvokeToast(Guid productId, string navigationUri, string title, string content)
        {
            Microsoft.Phone.PhoneHost.Report("toast \"" + title + "\" \"" + content + "\" " + navigationUri);
        }

        public Task GetCallWaitingSettings(int slot)
        {
            bool answers = Device.Answers(null, slot);
            return Device.Later(() => Device.Raise(GetCallWaitingSettingsDataReady, h => h(Device.Result(answers), Device.Slot(slot).Waiting ? 1 : 0, "0", slot)));
        }

        public Task SetCallWaitingSetting(bool enable, int slot)
        {
            bool answers = Device.Answers(null, slot);
            if (answers) Device.Slot(slot).SetWaiting(enable);
            return Device.Later(() => Device.Raise(SetCallWaitingDone, h => h(Device.Result(answers), 0)));
        }

        public Task GetCallForwardingSettings(RilCallForwardingReason reason, int slot)
        {
            bool answers = Device.Answers(null, slot);
            string number = Device.Slot(slot).Forwarding[Reasons[(int)reason]];
            return Device.Later(() => Device.Raise(GetCallForwardingSettingsDataReady, h => h(Device.Result(answers), number == "" ? 0 : 1, (int)reason, number)));
        }

        public Task AddCallForwarding(string number, RilCallForwardingReason reason, bool hasPlus, int slot)
        {
            bool answers = Device.Answers((hasPlus ? "+" : "") + number, slot);
            if (answers) Device.Slot(slot).SetForwarding(Reasons[(int)reason], (hasPlus ? "+" : "") + number);
            return Device.Later(() => Device.Raise(AddCallForwardingDone, h => h(Device.Result(answers), (int)reason)));
        }

        public Task SetCallForwardingStatus(RilCallForwardingReason reason, RilSERVICESETTINGSSTATUS status, int slot)
        {
            bool answers = Device.Answers(null, slot);
            if (answers && status == RilSERVICESETTINGSSTATUS.RIL_SERVICE_SETTING_DISABLED) Device.Slot(slot).SetForwarding(Reasons[(int)reason], "");
            return Device.Later(() => Device.Raise(SetCallForwardingDone, h => h(Device.Result(answers), (int)reason)));
        }

        public Task RemoveCallForwardingSettings(RilCallForwardingReason reason, int slot)
        {
            bool answers = Device.Answers(null, slot);
            if (answers) Device.Slot(slot).SetForwarding(Reasons[(int)reason], "");
            return Device.Later(() => Device.Raise(RemoveCallForwardingDone, h => h(Device.Result(answers), (int)reason)));
        }
    }
}
