namespace NetworkSetting
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using NetworkSetting.Resources;

    /// <summary>
    /// Gives the dual page's Smart Dual text for the state of the last Smart Dual run, or, for a
    /// Visibility target, shows an element only when that run failed.
    /// </summary>
    public class SmartDualTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SmartDualTextStates state = (value is SmartDualTextStates) ? (SmartDualTextStates)value : SmartDualTextStates.SDTextDefault;
            if (targetType == typeof(Visibility))
            {
                return (state == SmartDualTextStates.SDTextDefault) ? Visibility.Collapsed : Visibility.Visible;
            }
            switch (state)
            {
                case SmartDualTextStates.SDTextSettingFailed:
                    return AppResources.NwwpNetworkSmartDualSIMFailedSetPhaseText;
                case SmartDualTextStates.SDTextRemovalFailed:
                    return AppResources.NwwpNetworkSmartDualSIMFailedRemovePhaseText;
                default:
                    return AppResources.NwwpNetworkSmartDualSIMTextText;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
