// Stand-in for Silverlight's data binding (System.Windows.Data): a path from the source or the
// inherited DataContext, OneWay or TwoWay, with a converter, following INotifyPropertyChanged.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding() { Mode = BindingMode.OneWay; }
        public Binding(string path) : this() { Path = new PropertyPath(path); }

        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    public class BindingExpression
    {
        readonly DependencyObject target;
        readonly DependencyProperty property;
        readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();
        object leafOwner;
        PropertyInfo leafProperty;

        public Binding ParentBinding { get; private set; }

        internal BindingExpression(DependencyObject target, DependencyProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            ParentBinding = binding;
        }

        internal void Refresh()
        {
            foreach (INotifyPropertyChanged source in watched) source.PropertyChanged -= Source_PropertyChanged;
            watched.Clear();
            leafOwner = null;
            leafProperty = null;

            object value = ParentBinding.Source;
            if (value == null && target is FrameworkElement) value = ((FrameworkElement)target).DataContext;
            string path = ParentBinding.Path == null ? "" : ParentBinding.Path.Path;
            bool resolved = value != null;
            if (path != "" && path != ".")
            {
                // Each dot-separated part is read as a plain public property by name, so indexers
                // such as [0] and attached properties in parentheses are not followed here, unlike
                // Silverlight's paths.
                foreach (string part in path.Split('.'))
                {
                    if (value == null) { resolved = false; break; }
                    if (value is INotifyPropertyChanged && ParentBinding.Mode != BindingMode.OneTime)
                    {
                        ((INotifyPropertyChanged)value).PropertyChanged += Source_PropertyChanged;
                        watched.Add((INotifyPropertyChanged)value);
                    }
                    leafOwner = value;
                    leafProperty = value.GetType().GetProperty(part);
                    value = leafProperty == null ? null : leafProperty.GetValue(value, null);
                }
            }
            // A path that can't be followed to its end leaves the target at its default, unconverted.
            if (!resolved) value = null;
            else if (ParentBinding.Converter != null)
                value = ParentBinding.Converter.Convert(value, property.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            target.SetCurrentValue(property, value == null ? property.DefaultValue : Markup.XamlReader.ConvertValue(value, property.PropertyType));
        }

        /// <summary>
        /// Any change raised by any object on the path re-reads the whole path, whatever property
        /// it names, whereas Silverlight updates only for the property on the path or for an empty
        /// name.
        /// </summary>
        void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Deployment.Current.Dispatcher.CheckAccess()) Refresh();
            else Deployment.Current.Dispatcher.BeginInvoke(Refresh);
        }

        internal void UpdateSource(object value)
        {
            if (leafProperty == null || !leafProperty.CanWrite) return;
            if (ParentBinding.Converter != null)
                value = ParentBinding.Converter.ConvertBack(value, leafProperty.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            leafProperty.SetValue(leafOwner, Markup.XamlReader.ConvertValue(value, leafProperty.PropertyType), null);
        }
    }
}

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(string path) { Path = path; }
        public string Path { get; private set; }
    }
}
