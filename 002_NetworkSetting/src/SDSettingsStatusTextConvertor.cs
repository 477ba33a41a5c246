/*
 * Binding converter that turns a SmartDualCallSettingState into the localized status text shown to
 * the user; it only converts in one direction.
 */
namespace NetworkSetting
{
    using System;
    using System.Windows.Data;

    public class SDSettingsStatusTextConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String statusText = "";
            // The value must be a boxed SmartDualCallSettingState; Unspecified and any value
            // outside the listed cases both give an empty string.
            switch ((SmartDualCallSettingState)value)
            {
                case SmartDualCallSettingState.SettingOn:
                    statusText = NetworkSetting.Resources.AppResources.NwwpNetworkDualSIMInfoOnText;
                    break;
                case SmartDualCallSettingState.SettingOff:
                    statusText = NetworkSetting.Resources.AppResources.NwwpNetworkCallsCallWaitingOptionOffText;
                    break;
                case SmartDualCallSettingState.SettingFailed:
                    statusText = NetworkSetting.Resources.AppResources.NwwpNetworkDualSIMInfoNotSetText;
                    break;
                case SmartDualCallSettingState.SettingUnspecified:
                    statusText = "";
                    break;
                case SmartDualCallSettingState.SettingOnNotVerified:
                    statusText = NetworkSetting.Resources.AppResources.NwwpNetworkDualSIMInfoNotVerifiedText;
                    break;
                case SmartDualCallSettingState.SettingOffNotVerified:
                    statusText = NetworkSetting.Resources.AppResources.NwwpNetworkDualSIMInfoFailedVerifiedText;
                    break;
                default:
                    break;
            }

            return statusText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back from text is not supported; null is returned for any input, so the
            // converter suits one-way bindings only.
            return null;
        }
    }
}
