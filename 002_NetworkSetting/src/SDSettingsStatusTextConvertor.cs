namespace NetworkSetting
{
    using System;
    using System.Windows.Data;

    public class SDSettingsStatusTextConvertor : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed SmartDualCallSettingState; null or another type throws on the
        /// cast. SettingUnspecified and any unlisted state give an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String ItemTypeToReturn = "";
            switch ((SmartDualCallSettingState)value)
            {
                case SmartDualCallSettingState.SettingOn:
                    ItemTypeToReturn = NetworkSetting.Resources.AppResources.NwwpNetworkDualSIMInfoOnText;
                    break;
                case SmartDualCallSettingState.SettingOff:
                    ItemTypeToReturn = NetworkSetting.Resources.AppResources.NwwpNetworkCallsCallWaitingOptionOffText;
                    break;
                case SmartDualCallSettingState.SettingFailed:
                    ItemTypeToReturn = NetworkSetting.Resources.AppResources.NwwpNetworkDualSIMInfoNotSetText;
                    break;
                case SmartDualCallSettingState.SettingUnspecified:
                    ItemTypeToReturn = "";
                    break;
                case SmartDualCallSettingState.SettingOnNotVerified:
                    ItemTypeToReturn = NetworkSetting.Resources.AppResources.NwwpNetworkDualSIMInfoNotVerifiedText;
                    break;
                case SmartDualCallSettingState.SettingOffNotVerified:
                    ItemTypeToReturn = NetworkSetting.Resources.AppResources.NwwpNetworkDualSIMInfoFailedVerifiedText;
                    break;
                default:
                    break;
            }

            return ItemTypeToReturn;
        }

        /// <summary>
        /// Status text is display-only, so converting back always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
