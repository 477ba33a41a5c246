namespace NetworkSetting
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Shows an element for true and collapses it for false, for the view model's flags that say
    /// whether a part of a dialog is shown.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value is bool && (bool)value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
