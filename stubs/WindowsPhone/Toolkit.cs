// Stand-in for the phone toolkit's controls (Microsoft.Phone.Controls): the toggle switch, the
// list picker and the transition frame, as state and events.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Imitates three phone toolkit controls as plain state and events, with no drawing or input.
    /// TransitionFrame adds nothing to its base, so no page transitions run.
    /// </summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public class ToggleSwitch : ContentControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleSwitch), new PropertyMetadata(false, OnIsCheckedChanged));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ToggleSwitch), null);

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        public event EventHandler<RoutedEventArgs> Checked;
        public event EventHandler<RoutedEventArgs> Unchecked;

        /// <summary>A tap on the switch turns it over.</summary>
        internal void Toggle() { IsChecked = IsChecked != true; }

        static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleSwitch toggle = (ToggleSwitch)d;
            // A null IsChecked raises Unchecked here. The toolkit's ToggleSwitch raises its
            // Indeterminate event for null, and this stub has no such event.
            EventHandler<RoutedEventArgs> handler = (bool?)e.NewValue == true ? toggle.Checked : toggle.Unchecked;
            if (handler != null) handler(toggle, new RoutedEventArgs());
        }
    }

    public enum ListPickerMode { Normal, Expanded, Full }

    /// <summary>Holds a selection as soon as it has items, as the toolkit's picker does.</summary>
    public class ListPicker : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(ListPicker), new PropertyMetadata(-1, OnSelectedIndexChanged));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ListPicker), null);

        object selectedItem;

        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public DataTemplate FullModeItemTemplate { get; set; }
        /// <summary>
        /// Always Normal in this stub: the picker never opens its expanded or full-mode list, as
        /// the toolkit's picker does when tapped.
        /// </summary>
        public ListPickerMode ListPickerMode { get; private set; }

        public object SelectedItem
        {
            get { return selectedItem; }
            set { SelectedIndex = Items.IndexOf(value); }
        }

        public event SelectionChangedEventHandler SelectionChanged;
        public event SizeChangedEventHandler SizeChanged;

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (Items.Count == 0) Select(-1);
            else if (SelectedIndex < 0 || SelectedIndex >= Items.Count || !Equals(Items[SelectedIndex], selectedItem))
                Select(SelectedIndex >= 0 && SelectedIndex < Items.Count ? SelectedIndex : bindings.ContainsKey(SelectedIndexProperty) ? -1 : 0);
        }

        /// <summary>Selects again after the items changed; the index may stay while the item changes.</summary>
        void Select(int index)
        {
            if (SelectedIndex != index) SelectedIndex = index;
            else Selected(index);
        }

        static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ListPicker)d).Selected((int)e.NewValue);
        }

        void Selected(int index)
        {
            object old = selectedItem;
            selectedItem = index >= 0 && index < Items.Count ? Items[index] : null;
            if (Equals(old, selectedItem)) return;
            IList removed = old == null ? new object[0] : new[] { old };
            IList added = selectedItem == null ? new object[0] : new[] { selectedItem };
            if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs(removed, added));
        }
    }
}
