/*
 * Shared delegate signatures and enumerations for call-setting events and values. The enums name
 * which call setting is meant (for one SIM or per SIM), the smart-dual choices and text states,
 * and the reported state of a smart-dual call setting. The delegates fix the handler shapes for
 * setting, dual-setting, initialization-failure and analytics-send events.
 */
using Microsoft.Phone;
using NetworkSettingRPCClient;
using System.Windows;
using System.Windows.Controls;

namespace NetworkSetting
{
    public delegate void DualSettingEventHandler(object sender, DualSettingEventArgs e);
    public delegate void HandleSendCompleteHandler(Nokia.Analytics.AnalyticsSendStatusArgs e);
    public delegate void InitializationFailedHandler(object sender, InitializationFailedEventArgs e);
    public delegate void SettingEventHandler(object sender, SettingEventArgs e);

    public enum SettingOperation { SmartDual, Refresh, Update };
    public enum SmartDualSettingChoice { SmartDualOff, SmartDualBetweenSIMS, SmartDualSIM1ToSIM2, SmartDualSIM2ToSIM1 };
    public enum SmartDualTextStates { SDTextDefault, SDTextRemovalFailed, SDTextSettingFailed };

    public enum SmartDualCallSettingState
    {
        SettingUnspecified,
        SettingOn,
        SettingOff,
        SettingFailed,
        SettingOnNotVerified,
        SettingOffNotVerified
    };

    public enum SettingKind
    {
        CallWaiting,
        ForwardAllCalls,
        ForwardWhenNoAnswer,
        ForwardWhenBusy,
        ForwardWhenUnreachable,
        Uicc1PhoneNumber
    }

    /// <summary>
    /// SIM1 and SIM2 entries keep the SettingKind order, so each SIM2 value sits five places after
    /// its SIM1 counterpart (CallWaitingSIM1 is 0, CallWaitingSIM2 is 5), and Uicc1PhoneNumber
    /// comes last at 10.
    /// </summary>
    public enum DualSettingKind
    {
        CallWaitingSIM1,
        ForwardAllCallsSIM1,
        ForwardWhenNoAnswerSIM1,
        ForwardWhenBusySIM1,
        ForwardWhenUnreachableSIM1,
        CallWaitingSIM2,
        ForwardAllCallsSIM2,
        ForwardWhenNoAnswerSIM2,
        ForwardWhenBusySIM2,
        ForwardWhenUnreachableSIM2,
        Uicc1PhoneNumber
    }
}
