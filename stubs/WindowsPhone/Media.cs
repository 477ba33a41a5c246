// Stand-in for Silverlight's media types (System.Windows.Media): brushes, colours, fonts and
// image sources, kept as values; nothing is drawn.
using System.Globalization;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    /// <summary>
    /// Only five named colours here, so Parse finds no others, whereas Silverlight's Colors also
    /// has Blue, Green, Yellow and more.
    /// </summary>
    public static class Colors
    {
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }

        /// <summary>A colour from "#AARRGGBB", "#RRGGBB" or one of the names above.</summary>
        internal static Color Parse(string text)
        {
            if (text.StartsWith("#"))
            {
                uint argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
                if (text.Length == 7) argb |= 0xFF000000;
                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            return (Color)typeof(Colors).GetProperty(text).GetValue(null, null);
        }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
    }

    public class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}
