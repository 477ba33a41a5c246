// Stand-in for Silverlight's property system (System.Windows): dependency properties with
// local, style and default values, change callbacks and data bindings.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }

        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        public DependencyProperty Property { get; internal set; }
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public sealed class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        static readonly Dictionary<string, DependencyProperty> registry = new Dictionary<string, DependencyProperty>();

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            DependencyProperty dp = new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, Metadata = typeMetadata ?? new PropertyMetadata(null) };
            lock (registry) registry[ownerType.FullName + "." + name] = dp;
            return dp;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        /// <summary>The property that a type or its bases registered under this name, or null.</summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                DependencyProperty dp;
                lock (registry)
                    if (registry.TryGetValue(t.FullName + "." + name, out dp)) return dp;
            }
            return null;
        }

        internal object DefaultValue
        {
            get
            {
                if (Metadata.DefaultValue != null || !PropertyType.IsValueType) return Metadata.DefaultValue;
                return Activator.CreateInstance(PropertyType);
            }
        }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> localValues = new Dictionary<DependencyProperty, object>();
        internal readonly Dictionary<DependencyProperty, object> styleValues = new Dictionary<DependencyProperty, object>();
        internal readonly Dictionary<DependencyProperty, BindingExpression> bindings = new Dictionary<DependencyProperty, BindingExpression>();

        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (localValues.TryGetValue(dp, out value)) return value;
            if (styleValues.TryGetValue(dp, out value)) return value;
            return GetInheritedValue(dp);
        }

        /// <summary>Where no value is set: a parent's for inherited properties, else the default.</summary>
        internal virtual object GetInheritedValue(DependencyProperty dp) { return dp.DefaultValue; }

        public void SetValue(DependencyProperty dp, object value)
        {
            BindingExpression binding;
            if (value is Binding)
            {
                SetBinding(dp, (Binding)value);
                return;
            }
            if (bindings.TryGetValue(dp, out binding))
            {
                if (binding.ParentBinding.Mode == BindingMode.TwoWay) binding.UpdateSource(value);
                else bindings.Remove(dp);
            }
            // No check that the value fits dp.PropertyType here, whereas Silverlight throws
            // ArgumentException for a value of the wrong type.
            SetCurrentValue(dp, value);
        }

        /// <summary>Sets the local value without touching a binding (a binding's own update).</summary>
        internal void SetCurrentValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            localValues[dp] = value;
            RaiseIfChanged(dp, old);
        }

        internal void SetStyleValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            styleValues[dp] = value;
            RaiseIfChanged(dp, old);
        }

        internal void RaiseIfChanged(DependencyProperty dp, object old)
        {
            object now = GetValue(dp);
            if (Equals(old, now)) return;
            DependencyPropertyChangedEventArgs e = new DependencyPropertyChangedEventArgs { Property = dp, OldValue = old, NewValue = now };
            if (dp.Metadata.PropertyChangedCallback != null) dp.Metadata.PropertyChangedCallback(this, e);
            OnPropertyChanged(e);
        }

        internal virtual void OnPropertyChanged(DependencyPropertyChangedEventArgs e) { }

        internal BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            BindingExpression expression = new BindingExpression(this, dp, binding);
            bindings[dp] = expression;
            expression.Refresh();
            return expression;
        }

        /// <summary>Evaluates again the bindings that take their source from the data context.</summary>
        internal void RefreshContextBindings()
        {
            foreach (BindingExpression expression in new List<BindingExpression>(bindings.Values))
                if (expression.ParentBinding.Source == null) expression.Refresh();
        }
    }
}
