// Stand-in for Silverlight's element tree (System.Windows, System.Windows.Controls): elements with
// their names, data context, resources and styles, panels, content controls, text and images.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>
    /// Imitates the Silverlight element tree as state only: dependency-property values, parent
    /// links, inherited data context, named lookups, resources and styles, with no measuring,
    /// arranging or drawing. Children enter and leave the tree through UIElementCollection and the
    /// content setters, which call Adopt and Release on the owner. Those set Parent, run
    /// ContextChanged down the subtree, and either queue Loaded on the dispatcher or clear IsLoaded
    /// below. Grid's row and column definitions and attached positions are stored but never used to
    /// place anything.
    /// </summary>
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum FlowDirection { LeftToRight, RightToLeft }
    public enum TextWrapping { NoWrap, Wrap }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;

        public Thickness(double uniformLength) { Left = Top = Right = Bottom = uniformLength; }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static bool operator ==(Size a, Size b) { return a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Size a, Size b) { return !(a == b); }
        public override bool Equals(object o) { return o is Size && (Size)o == this; }
        public override int GetHashCode() { return Width.GetHashCode() ^ Height.GetHashCode(); }
    }

    public partial class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }

        /// <summary>The elements that this one shows, in tree order.</summary>
        internal virtual IEnumerable<UIElement> VisualChildren { get { yield break; } }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(OnStyleChanged));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));

        ResourceDictionary resources;

        public string Name { get; set; }
        public FrameworkElement Parent { get; private set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public XmlLanguage Language { get; set; }

        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public event RoutedEventHandler Loaded;

        /// <summary>The names that the XAML loaded into this element declared, or null.</summary>
        internal Dictionary<string, object> NameScope;
        /// <summary>The root of the XAML that declared this element's name.</summary>
        internal FrameworkElement ScopeOwner;
        internal bool IsLoaded;

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
            {
                object found;
                if (e.NameScope != null) return e.NameScope.TryGetValue(name, out found) ? found : null;
            }
            return null;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding) { return base.SetBinding(dp, binding); }

        internal override object GetInheritedValue(DependencyProperty dp)
        {
            if (dp == DataContextProperty && Parent != null) return Parent.DataContext;
            return base.GetInheritedValue(dp);
        }

        internal override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == DataContextProperty) ContextChanged();
        }

        /// <summary>The inherited data context may be new: bindings below here read it again.</summary>
        void ContextChanged()
        {
            RefreshContextBindings();
            foreach (UIElement child in VisualChildren)
                if (child is FrameworkElement) ((FrameworkElement)child).ContextChanged();
        }

        /// <summary>
        /// Setters are copied into the element's style values in list order, and TargetType is
        /// never checked. Silverlight throws when a style's TargetType doesn't match the element it
        /// is set on.
        /// </summary>
        static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Style style = e.NewValue as Style;
            d.styleValues.Clear();
            if (style != null)
                foreach (Setter setter in style.Setters) d.SetStyleValue(setter.Property, setter.Value);
        }

        /// <summary>Joins a child to this element, and raises Loaded below it when this one is loaded.</summary>
        internal void Adopt(UIElement child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element == null) return;
            element.Parent = this;
            element.ContextChanged();
            if (IsLoaded) Dispatcher.BeginInvoke(() => { if (element.Parent == this && IsLoaded) element.RaiseLoaded(); });
        }

        internal void Release(UIElement child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element == null || element.Parent != this) return;
            element.Parent = null;
            element.RaiseUnloaded();
            element.ContextChanged();
        }

        internal void RaiseLoaded()
        {
            if (IsLoaded) return;
            IsLoaded = true;
            if (Loaded != null) Loaded(this, new RoutedEventArgs());
            foreach (UIElement child in new List<UIElement>(VisualChildren))
                if (child is FrameworkElement) ((FrameworkElement)child).RaiseLoaded();
        }

        /// <summary>
        /// Only clears IsLoaded down the subtree: this stub has no Unloaded event, which
        /// Silverlight's FrameworkElement raises when an element leaves the tree.
        /// </summary>
        internal void RaiseUnloaded()
        {
            if (!IsLoaded) return;
            IsLoaded = false;
            foreach (UIElement child in new List<UIElement>(VisualChildren))
                if (child is FrameworkElement) ((FrameworkElement)child).RaiseUnloaded();
        }
    }

    /// <summary>Resources by key; a key that isn't here is looked up in the app's resources, then the phone theme's.</summary>
    public class ResourceDictionary : Dictionary<object, object>
    {
        /// <summary>
        /// Silverlight's ResourceDictionary indexer reads only its own entries; this one also falls
        /// back. So reading a page's Resources here can return an app or theme value for a key the
        /// page never defined.
        /// </summary>
        public new object this[object key]
        {
            get
            {
                object value;
                if (TryGetValue(key, out value)) return value;
                if (Application.Current != null && Application.Current.Resources != this) return Application.Current.Resources[key];
                return key is string ? PhoneTheme.Find((string)key) : null;
            }
            set { base[key] = value; }
        }

        public bool Contains(object key) { return ContainsKey(key); }
    }

    public sealed class Setter
    {
        public Setter() { }
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style() { Setters = new List<Setter>(); }
        public Style(Type targetType) : this() { TargetType = targetType; }
        public Type TargetType { get; set; }
        public List<Setter> Setters { get; private set; }
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public sealed class XmlLanguage
    {
        public string IetfLanguageTag { get; private set; }
        public static XmlLanguage GetLanguage(string ietfLanguageTag) { return new XmlLanguage { IetfLanguageTag = ietfLanguageTag }; }
    }
}

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;
        internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); owner.Adopt(item); }
        protected override void SetItem(int index, UIElement item) { owner.Release(this[index]); base.SetItem(index, item); owner.Adopt(item); }
        protected override void RemoveItem(int index) { UIElement item = this[index]; base.RemoveItem(index); owner.Release(item); }
        protected override void ClearItems() { List<UIElement> items = new List<UIElement>(this); base.ClearItems(); foreach (UIElement item in items) owner.Release(item); }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    public class StackPanel : Panel
    {
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) : this() { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
    }

    public class RowDefinition : DependencyObject
    {
        /// <summary>
        /// Left unset, Height is a zero-valued Auto length here, because Auto is GridUnitType's
        /// first member. Silverlight's RowDefinition defaults to one star (1*), and the same holds
        /// for ColumnDefinition.Width below.
        /// </summary>
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public Grid()
        {
            RowDefinitions = new List<RowDefinition>();
            ColumnDefinitions = new List<ColumnDefinition>();
        }

        public List<RowDefinition> RowDefinitions { get; private set; }
        public List<ColumnDefinition> ColumnDefinitions { get; private set; }

        public static int GetRow(UIElement element) { return (int)element.GetValue(RowProperty); }
        public static void SetRow(UIElement element, int value) { element.SetValue(RowProperty, value); }
        public static int GetColumn(UIElement element) { return (int)element.GetValue(ColumnProperty); }
        public static void SetColumn(UIElement element, int value) { element.SetValue(ColumnProperty, value); }
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextBlock), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);

        public TextBlock() { Inlines = new List<Documents.Inline>(); }

        /// <summary>The text, or the inlines' text where code added inlines.</summary>
        public string Text
        {
            get { return Inlines.Count > 0 ? string.Concat(Inlines.Select(i => i.TextShown)) : (string)GetValue(TextProperty); }
            set { Inlines.Clear(); SetValue(TextProperty, value); }
        }
        public List<Documents.Inline> Inlines { get; private set; }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public TextWrapping TextWrapping { get; set; }
    }

    public class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get; set; }
    }

    public class Control : FrameworkElement
    {
        /// <summary>
        /// IsEnabled is not inherited here: a disabled parent leaves its children's IsEnabled true.
        /// In Silverlight, a control inside a disabled control is disabled too.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, OnIsEnabledChanged));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);

        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = (Control)d;
            if (control.IsEnabledChanged != null) control.IsEnabledChanged(control, e);
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(OnContentChanged));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren
        {
            // Content that isn't a UIElement gives no child here. Silverlight shows such content
            // through the control's template, as text or through a ContentTemplate, and this stub
            // has neither.
            get { if (Content is UIElement) yield return (UIElement)Content; }
        }

        static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentControl control = (ContentControl)d;
            if (e.OldValue is UIElement) control.Release((UIElement)e.OldValue);
            if (e.NewValue is UIElement) control.Adopt((UIElement)e.NewValue);
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(OnContentChanged));

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { if (Content != null) yield return Content; }
        }

        static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControl control = (UserControl)d;
            if (e.OldValue != null) control.Release((UIElement)e.OldValue);
            if (e.NewValue != null) control.Adopt((UIElement)e.NewValue);
        }
    }

    public class Page : UserControl
    {
    }
}

namespace System.Windows
{
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);
}
