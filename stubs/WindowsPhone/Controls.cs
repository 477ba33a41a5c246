// Stand-in for Silverlight's controls (System.Windows.Controls and .Primitives, .Documents,
// .Shapes, .Input): buttons, check boxes, text boxes, item lists, scroll viewers, popups, rich
// text and the tap gesture, as state and events; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        public Size NewSize { get; internal set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    /// <summary>Where one element lies from another; with no layout, every element lies at the origin.</summary>
    public class GeneralTransform
    {
        public Point Transform(Point point) { return point; }
    }

    public partial class UIElement
    {
        bool isHitTestVisible = true;
        public bool IsHitTestVisible { get { return isHitTestVisible; } set { isHitTestVisible = value; } }
        public event EventHandler<GestureEventArgs> Tap;

        /// <summary>
        /// Does nothing in this stub, which measures and arranges nothing, unlike Silverlight,
        /// where it runs a layout pass before returning.
        /// </summary>
        public void UpdateLayout() { }
        public GeneralTransform TransformToVisual(UIElement visual) { return new GeneralTransform(); }

        /// <summary>A tap on this element, bubbling up its parents until a handler marks it handled.</summary>
        internal void RaiseTap()
        {
            GestureEventArgs e = new GestureEventArgs();
            for (UIElement element = this; element != null && !e.Handled; element = element is FrameworkElement ? ((FrameworkElement)element).Parent : null)
                if (element.Tap != null) element.Tap(element, e);
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public enum InputScopeNameValue { Default = 0, Url = 1, Number = 29, TelephoneNumber = 32, Text = 49 }

    public class InputScopeName
    {
        public InputScopeNameValue NameValue { get; set; }
    }

    [ContentProperty("Names")]
    public class InputScope
    {
        public InputScope() { Names = new List<InputScopeName>(); }
        public List<InputScopeName> Names { get; private set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>A tap on the button: its Tap, then its Click.</summary>
        internal virtual void OnClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs());
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        internal override void OnClick()
        {
            // A null IsChecked turns to true here, whereas Silverlight's two-state toggle turns
            // null to false.
            IsChecked = IsChecked != true;
            base.OnClick();
        }

        static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton button = (ToggleButton)d;
            // A null value raises Unchecked here, unlike Silverlight, which raises Indeterminate
            // for it.
            RoutedEventHandler handler = (bool?)e.NewValue == true ? button.Checked : button.Unchecked;
            if (handler != null) handler(button, new RoutedEventArgs());
        }
    }

    /// <summary>A popup shows its child over the page while it is open.</summary>
    public class Popup : FrameworkElement
    {
        internal static readonly List<Popup> Open = new List<Popup>();
        bool isOpen;
        UIElement child;

        public UIElement Child
        {
            get { return child; }
            set { if (child != null) Release(child); child = value; if (child != null) Adopt(child); }
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (isOpen == value) return;
                isOpen = value;
                if (value)
                {
                    Open.Add(this);
                    RaiseLoaded();
                }
                else
                {
                    Open.Remove(this);
                    RaiseUnloaded();
                }
            }
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (child != null) yield return child; } }
    }
}

namespace System.Windows.Controls
{
    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    public class ScrollViewer : ContentControl
    {
        public double ExtentHeight { get; private set; }
        public double ViewportHeight { get; private set; }
        public double VerticalOffset { get; private set; }
        /// <summary>
        /// The offset is stored as given, and ExtentHeight and ViewportHeight stay at zero, whereas
        /// Silverlight clamps the offset to the scrollable range and measures both heights.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = offset; }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(""));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        public InputScope InputScope { get; set; }
        public TextWrapping TextWrapping { get; set; }

        public event RoutedEventHandler LostFocus;

        /// <summary>The text box that has the keyboard, if any.</summary>
        internal static TextBox Focused;

        /// <summary>
        /// Always succeeds here, even for a hidden or disabled box, whereas Silverlight returns
        /// false when the control cannot take focus.
        /// </summary>
        public bool Focus()
        {
            if (Focused == this) return true;
            if (Focused != null) Focused.Blur();
            Focused = this;
            return true;
        }

        internal void Blur()
        {
            Focused = null;
            if (LostFocus != null) LostFocus(this, new RoutedEventArgs());
        }
    }

    [ContentProperty("Blocks")]
    public class RichTextBox : Control
    {
        public RichTextBox() { Blocks = new List<Block>(); }
        public List<Block> Blocks { get; private set; }
        public bool IsReadOnly { get; set; }
        public TextWrapping TextWrapping { get; set; }

        /// <summary>The text that the blocks show, runs and links joined.</summary>
        internal string Text { get { return string.Join("\n", Blocks.OfType<Paragraph>().Select(p => p.Text)); } }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ItemCollection : ObservableCollection<object>
    {
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(OnItemsSourceChanged));

        bool mirroring;

        public ItemsControl()
        {
            Items = new ItemCollection();
            Items.CollectionChanged += (s, e) => { if (!mirroring) OnItemsChanged(e); };
        }

        /// <summary>
        /// Items stays open to edits even while ItemsSource is set, unlike Silverlight, which
        /// throws InvalidOperationException; such edits are lost at the next mirror of the source.
        /// </summary>
        public ItemCollection Items { get; private set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get; set; }

        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl control = (ItemsControl)d;
            if (e.OldValue is INotifyCollectionChanged) ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= control.Source_CollectionChanged;
            if (e.NewValue is INotifyCollectionChanged) ((INotifyCollectionChanged)e.NewValue).CollectionChanged += control.Source_CollectionChanged;
            control.Mirror(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { Mirror(e); }

        /// <summary>Items follows ItemsSource.</summary>
        void Mirror(NotifyCollectionChangedEventArgs e)
        {
            mirroring = true;
            Items.Clear();
            if (ItemsSource != null) foreach (object item in ItemsSource) Items.Add(item);
            mirroring = false;
            OnItemsChanged(e);
        }

        /// <summary>What an item shows: its template's first text, else the item's own text.</summary>
        internal string ItemText(object item)
        {
            if (ItemTemplate != null)
            {
                FrameworkElement shown = ItemTemplate.LoadContent() as FrameworkElement;
                if (shown != null)
                {
                    shown.DataContext = item;
                    TextBlock text = shown as TextBlock ?? Descendants(shown).OfType<TextBlock>().FirstOrDefault();
                    if (text != null) return text.Text;
                }
            }
            return Convert.ToString(item);
        }

        static IEnumerable<UIElement> Descendants(UIElement element)
        {
            foreach (UIElement child in element.VisualChildren)
            {
                yield return child;
                foreach (UIElement below in Descendants(child)) yield return below;
            }
        }
    }
}

namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
    }

    public abstract class Inline : TextElement
    {
        internal virtual string TextShown { get { return ""; } }
    }

    public abstract class Block : TextElement
    {
    }

    [ContentProperty("Text")]
    public class Run : Inline
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Run), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        internal override string TextShown { get { return Text; } }
    }

    [ContentProperty("Inlines")]
    public class Hyperlink : Inline
    {
        public Hyperlink() { Inlines = new List<Inline>(); }
        public List<Inline> Inlines { get; private set; }
        public event RoutedEventHandler Click;

        internal override string TextShown { get { return "[" + string.Concat(Inlines.Select(i => i.TextShown)) + "]"; } }
        internal void RaiseClick() { if (Click != null) Click(this, new RoutedEventArgs()); }
    }

    [ContentProperty("Inlines")]
    public class Paragraph : Block
    {
        public Paragraph() { Inlines = new List<Inline>(); }
        public List<Inline> Inlines { get; private set; }
        internal string Text { get { return string.Concat(Inlines.Select(i => i.TextShown)); } }
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
    }
}
