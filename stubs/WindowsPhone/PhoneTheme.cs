// Stand-in for the phone's theme resources: the fonts, sizes, brushes and text styles that the
// apps' XAML names, with the dark theme's values.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace System.Windows
{
    internal static class PhoneTheme
    {
        static Dictionary<string, object> resources;

        /// <summary>
        /// Only the keys below are defined, with the dark theme's values; any other key, such as
        /// PhoneAccentBrush, gives null here, while the phone defines it.
        /// </summary>
        internal static object Find(string key)
        {
            if (resources == null) resources = Create();
            object value;
            return resources.TryGetValue(key, out value) ? value : null;
        }

        static Style TextStyle(double fontSize, string family)
        {
            Style style = new Style(typeof(TextBlock));
            style.Setters.Add(new Setter(TextBlock.FontSizeProperty, fontSize));
            style.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new FontFamily(family)));
            return style;
        }

        static Dictionary<string, object> Create()
        {
            return new Dictionary<string, object>
            {
                { "PhoneFontFamilyNormal", new FontFamily("Segoe WP") },
                { "PhoneFontFamilySemiBold", new FontFamily("Segoe WP Semibold") },
                { "PhoneFontSizeNormal", 20.0 },
                { "PhoneFontSizeLarge", 32.0 },
                { "PhoneForegroundBrush", new SolidColorBrush(Colors.White) },
                { "PhoneChromeBrush", new SolidColorBrush(Color.FromArgb(255, 31, 31, 31)) },
                { "PhoneBackgroundBrush", new SolidColorBrush(Colors.Black) },
                { "PhoneLightThemeVisibility", Visibility.Collapsed },
                { "PhoneTextNormalStyle", TextStyle(20.0, "Segoe WP") },
                { "PhoneTextLargeStyle", TextStyle(32.0, "Segoe WP SemiLight") },
                { "PhoneTextTitle1Style", TextStyle(72.0, "Segoe WP SemiLight") },
                { "PhoneTextTitle3Style", TextStyle(32.0, "Segoe WP") },
            };
        }
    }
}
