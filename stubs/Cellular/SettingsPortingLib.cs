// Stand-in for SettingsPortingLib, the dual layer's call-setting types: the forwarding reasons,
// the service-setting status and the completion delegates of NetworkPlusCellularPRT's requests.
namespace SettingsPortingLib
{
    /// <summary>0 is no reason: a completion with reason 0 reports a failed read.</summary>
    public enum RilCallForwardingReason { All = 1, NoReply = 2, Busy = 3, NotReachable = 4 }
    public enum RilSERVICESETTINGSSTATUS { RIL_SERVICE_SETTING_DISABLED, RIL_SERVICE_SETTING_ENABLED }

    public delegate void NetworkCallWaitingEventHandler(string result, int status, string cbSize, int context);
    public delegate void NetworkCallForwardingEventHandler(string result, int status, int reason, string number);
    public delegate void NetworkEventHandler(string result, int reason);
}
