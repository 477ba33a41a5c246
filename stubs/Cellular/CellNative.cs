// Stand-in for CellNative, the phone's native telephony bridge: registry values, the radio's
// system types and SMS encoding, and single-SIM call waiting and forwarding on SIM 1, answered
// by the simulated network of Device.
using System;
using Cellular;

namespace CellNative
{
    public enum OSVersion { OSMango, OSDenali }
    public enum SwPlatform { PlatformMainline, PlatformSBAW }
    public enum RilCallForwardingReason { SRIL_CC_REASON_UNCONDITIONAL, SRIL_CC_REASON_BUSY, SRIL_CC_REASON_NO_REPLY, SRIL_CC_REASON_NOT_REACHABLE }

    public delegate void NetworkCallWaitingEventHandler(string result, int status, string cbSize, int context);
    public delegate void NetworkCallForwardingEventHandler(string result, int status, int reason, string number);
    public delegate void NetworkEventHandler(string result, int reason);

    public class Cellcore
    {
        static readonly string[] Reasons = { "all", "busy", "noreply", "unreachable" };

        public event NetworkCallWaitingEventHandler GetCallWaitingSettingsDataReady;
        public event NetworkEventHandler SetCallWaitingDone;
        public event NetworkCallForwardingEventHandler GetCallForwardingSettingsDataReady;
        public event NetworkEventHandler AddCallForwardingDone;
        public event NetworkEventHandler RemoveCallForwardingDone;
        public event NetworkEventHandler SetCallForwardingDone;

        /// <summary>The bridge, or null when the device file says it can't be opened (cellcore=fail).</summary>
        public static Cellcore Factory()
        {
            Device.Load();
            return Device.Setting("cellcore", "ok") == "fail" ? null : new Cellcore();
        }

        public void Initialize() { Device.Log("cellcore initialized"); }
        public void Shutdown() { Device.Log("cellcore shut down"); }
        OSVersion osVersion;

        public void SetOSVersionValue(OSVersion version) { osVersion = version; }
        public void SetSwPlatformValue(SwPlatform platform) { }

        public bool RegistryValueExists(string key, string valueName) { return Device.ReadRegistry(key, valueName) != null; }

        public int GetRegistryValue(string key, string valueName)
        {
            object value = Device.ReadRegistry(key, valueName);
            return value is int ? (int)value : 0;
        }

        public void SetRegistryValue(string key, string valueName, int value) { Device.WriteRegistry(key, valueName, value); }

        /// <summary>Sets the radio's disabled system types (a bit mask) where the OS version keeps them.</summary>
        public void SetForce3G(int disableSystemTypeMask)
        {
            string key = osVersion == OSVersion.OSDenali ? @"Software\Microsoft\Cellular\MVSettings\IMSISpecific\Default\General" : @"Software\OEM\Cellular\CellularAPI";
            Device.WriteRegistry(key, "DisableSystemTypeSupport", disableSystemTypeMask);
        }

        /// <summary>The SMS encoding mode (sms.mode); below 0 when the modem doesn't tell.</summary>
        public int GetMode() { return int.Parse(Device.Setting("sms.mode", "0")); }

        public void SetSMSEncoding(int mode)
        {
            Device.Settings["sms.mode"] = mode.ToString();
            Device.Log("sms encoding = " + mode);
        }

        /// <summary>Restarts the phone for a service update, unless the device file says service.restart=fail.</summary>
        public bool ServiceUpdateRestart()
        {
            if (Device.Setting("service.restart", "ok") == "fail") return false;
            Device.Log("phone restart for service update");
            return true;
        }

        public void GetCallWaitingSettings()
        {
            bool answers = Device.Answers();
            Device.Later(() => Device.Raise(GetCallWaitingSettingsDataReady, h => h(Device.Result(answers), Device.Slot(1).Waiting ? 1 : 0, "0", 0)));
        }

        public void SetCallWaitingStatus(bool enable)
        {
            bool answers = Device.Answers();
            if (answers) Device.Slot(1).SetWaiting(enable);
            Device.Later(() => Device.Raise(SetCallWaitingDone, h => h(Device.Result(answers), 0)));
        }

        public void GetCallForwardingSettings(RilCallForwardingReason reason)
        {
            bool answers = Device.Answers();
            string number = Device.Slot(1).Forwarding[Reasons[(int)reason]];
            Device.Later(() => Device.Raise(GetCallForwardingSettingsDataReady, h => h(Device.Result(answers), number == "" ? 0 : 1, (int)reason, number)));
        }

        public void AddCallForwarding(string number, RilCallForwardingReason reason, bool international)
        {
            bool answers = Device.Answers((international ? "+" : "") + number);
            if (answers) Device.Slot(1).SetForwarding(Reasons[(int)reason], (international ? "+" : "") + number);
            Device.Later(() => Device.Raise(AddCallForwardingDone, h => h(Device.Result(answers), (int)reason)));
        }

        public void RemoveCallForwarding(RilCallForwardingReason reason)
        {
            bool answers = Device.Answers();
            if (answers) Device.Slot(1).SetForwarding(Reasons[(int)reason], "");
            Device.Later(() => Device.Raise(RemoveCallForwardingDone, h => h(Device.Result(answers), (int)reason)));
        }

        public void SetCallForwardingStatus(RilCallForwardingReason reason, bool enable)
        {
            bool answers = Device.Answers();
            if (answers && !enable) Device.Slot(1).SetForwarding(Reasons[(int)reason], "");
            Device.Later(() => Device.Raise(SetCallForwardingDone, h => h(Device.Result(answers), (int)reason)));
        }
    }
}
