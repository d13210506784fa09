/*
 * Implements a WPF control that pairs a text box with a popup list of suggestions drawn from a
 * bound collection. When EnumSource changes, each item is turned into a NameValue that pairs a
 * display string with the item itself. OnApplyTemplate then finds the named template parts, hooks
 * their events and shows the full list. Typing filters the entries by case-insensitive substring:
 * several matches open the popup, and a single match completes the text and sets SelectedItem.
 * Arrow keys preview entries in the text box, while Return, Tab or a list selection commit one,
 * and every closing of the popup copies the text into SelectedText.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Reflection;
using System.Windows.Input;

namespace WPfControls
{
    public class AutoCompleteTextBox : Control
    {
        /// <summary>
        /// Template parts resolved in OnApplyTemplate; they stay null until a template has been
        /// applied, and every handler below dereferences them without checks.
        /// </summary>
        ListView PART_LISTVIEW;
        Popup PART_DROPDOWN;
        TextBox PART_SERACHTEXT;
        StackPanel PART_PANEL;


        public static readonly DependencyProperty SelectedTextProperty
            = DependencyProperty.Register("SelectedText", typeof(string), typeof(AutoCompleteTextBox),
            new FrameworkPropertyMetadata(null,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedItemProperty
        = DependencyProperty.Register("SelectedItem", typeof(object), typeof(AutoCompleteTextBox),
        new FrameworkPropertyMetadata(null,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Copied into the text box's Tag once, when the template is applied, so a template can
        /// show it; later changes to this property are not copied.
        /// </summary>
        public static readonly DependencyProperty HiglightedTextProperty
          = DependencyProperty.Register("HiglightedText", typeof(string), typeof(AutoCompleteTextBox),
          new FrameworkPropertyMetadata(null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Name of the property read by reflection from each source item that is neither primitive
        /// nor string. It is read when EnumSource changes, so it has to be set before the source.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty
            = DependencyProperty.Register("DisplayText", typeof(string), typeof(AutoCompleteTextBox),
            new FrameworkPropertyMetadata(null,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Each change rebuilds nameValues through OnSourceChanged.
        /// </summary>
        public static readonly DependencyProperty EnumSourceProperty =
            DependencyProperty.Register("EnumSource", typeof(IEnumerable), typeof(AutoCompleteTextBox), new PropertyMetadata(OnSourceChanged));

        List<string> filteredList = new List<string>();

        /// <summary>
        /// Display entries built from EnumSource in source order; the list view shows this list
        /// unfiltered whenever no filter applies.
        /// </summary>
        List<NameValue> nameValues = new List<NameValue>();

        /// <summary>
        /// Points the default style key at this type, so the control takes its look and its PART_
        /// elements from a theme style keyed to AutoCompleteTextBox.
        /// </summary>
        static AutoCompleteTextBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompleteTextBox), new FrameworkPropertyMetadata(typeof(AutoCompleteTextBox)));
        }

        public string SelectedText
        {
            get { return (string)GetValue(SelectedTextProperty); }
            set { SetValue(SelectedTextProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string HiglightedText
        {
            get { return (string)GetValue(HiglightedTextProperty); }
            set { SetValue(HiglightedTextProperty, value); }
        }

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public IEnumerable EnumSource
        {

            get { return (IEnumerable)GetValue(EnumSourceProperty); }
            set { SetValue(EnumSourceProperty, value); }
        }

        /// <summary>
        /// Pairs a display string with the original source item; ToString returns the name, so an
        /// entry shows its name even without DisplayMemberPath.
        /// </summary>
        internal class NameValue
        {
            public NameValue() { }
            public NameValue(string name, object value)
            {
                this.Name = name;
                this.Value = value;
            }
            public string Name { get; set; }
            public object Value { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Looks up the four parts by name, then wires events and fills the list. InitializeEvents
        /// dereferences every part, so the template must supply all four names with the expected
        /// element types.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (Template != null)
            {
                PART_PANEL = Template.FindName("PART_PANEL", this) as StackPanel;
                PART_LISTVIEW = Template.FindName("PART_LISTVIEW", this) as ListView;
                PART_DROPDOWN = Template.FindName("PART_DROPDOWN", this) as Popup;
                PART_SERACHTEXT = Template.FindName("PART_SERACHTEXT", this) as TextBox;
            }

            InitializeEvents();
            InitializeValues();
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Resets the list view to the unfiltered entries. ItemsSource holds the nameValues list
        /// object itself, so a source change that replaces nameValues does not show until this runs
        /// again, for example on emptied text.
        /// </summary>
        void AddFullList()
        {
            if (PART_LISTVIEW != null)
            {
                PART_LISTVIEW.ItemsSource = nameValues;
                PART_LISTVIEW.DisplayMemberPath = "Name";
            }
        }

        void InitializeEvents()
        {
            PART_PANEL.PreviewKeyDown += PART_PANEL_PreviewKeyDown;
            PART_LISTVIEW.SelectionChanged += PART_LISTVIEW_SelectionChanged;
            PART_DROPDOWN.Closed += PART_DROPDOWN_Closed;
            PART_SERACHTEXT.TextChanged += PART_SERACHTEXT_TextChanged;
        }

        void InitializeValues()
        {
            PART_SERACHTEXT.Tag = GetValue(HiglightedTextProperty);

            AddFullList();
        }

        /// <summary>
        /// Rebuilds nameValues from the new source. A primitive or string item uses its ToString as
        /// its name; any other item must expose a public string property named by DisplayText. For
        /// example, with DisplayText "Title", each entry's name is that item's Title value. A null
        /// source returns early and leaves the previous entries in place.
        /// </summary>
        static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            AutoCompleteTextBox auto = obj as AutoCompleteTextBox;
            if (auto == null || auto.EnumSource == null)
                return;
            // A new source replaces the entries of the previous one.
            auto.nameValues = new List<NameValue>();
            foreach (var item in auto.EnumSource)
            {
                // The property is looked up on each item's own type, so items of different types
                // each need their own property of that name.
                string key = item.GetType().IsPrimitive || item is string ? item.ToString() : (string)item.GetType().GetProperty(auto.DisplayText).GetValue(item, null);
                var value = new NameValue(key, item);
                auto.nameValues.Add(value);
            }
        }

        /// <summary>
        /// Filters the entries by case-insensitive substring match against the current text. For
        /// example, typing "an" against "Anna", "Dan" and "Bob" keeps two entries and opens the
        /// popup, while typing "ann" keeps only "Anna", which completes the text and sets
        /// SelectedItem. Empty text or no match restores the full list and closes the popup.
        /// </summary>
        private void PART_SERACHTEXT_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (PART_SERACHTEXT.Text.Length > 0)
            {
                if (nameValues != null)
                {
                    if (nameValues.Any(s => s.Name.IndexOf(PART_SERACHTEXT.Text, StringComparison.InvariantCultureIgnoreCase) >= 0))
                    {
                        var values = nameValues.FindAll(s => s.Name.IndexOf(PART_SERACHTEXT.Text, StringComparison.InvariantCultureIgnoreCase) >= 0);
                        // The filtered list replaces ItemsSource here; only AddFullList puts the
                        // full list back.
                        if (values.Count > 1)
                        {
                            PART_LISTVIEW.ItemsSource = values;
                            PART_LISTVIEW.DisplayMemberPath = "Name";
                            PART_DROPDOWN.IsOpen = true;
                        }
                        else if (values.Count == 1)
                        {
                            // Typing completes the text to the full name with the caret at the
                            // end; a deletion keeps the text, so it can still be edited.
                            // Replacing the text raises TextChanged again; the full name still
                            // matches itself, so the second pass selects the same entry and stops.
                            if (e.Changes.Any(c => c.AddedLength > 0))
                            {
                                PART_SERACHTEXT.Text = values[0].Name;
                                PART_SERACHTEXT.CaretIndex = PART_SERACHTEXT.Text.Length;
                            }
                            // SelectedItem is set even when no completion happened, so deleting
                            // back to a unique match still selects it.
                            SelectedItem = values[0].Value;
                            PART_DROPDOWN.IsOpen = false;
                        }
                    }
                    else
                    {
                        AddFullList();
                        PART_DROPDOWN.IsOpen = false;
                    }
                }
                else
                {
                    AddFullList();
                    PART_DROPDOWN.IsOpen = false;
                }
            }
            else
            {
                AddFullList();
                PART_DROPDOWN.IsOpen = false;
            }
        }

        /// <summary>
        /// Runs on every closing of the popup, including those the other handlers cause, and pushes
        /// the text box contents to SelectedText. Resetting the index lets the same entry be picked
        /// again, because SelectionChanged fires only when the selection changes.
        /// </summary>
        private void PART_DROPDOWN_Closed(object sender, EventArgs e)
        {
            SetValue(SelectedTextProperty, PART_SERACHTEXT.Text);
            PART_LISTVIEW.SelectedIndex = -1;
        }

        /// <summary>
        /// Selecting an entry copies its name into the text box and its item into SelectedItem,
        /// then closes the popup. The index check skips the SelectionChanged raised when the Closed
        /// handler resets the index to -1.
        /// </summary>
        private void PART_LISTVIEW_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PART_LISTVIEW.SelectedIndex >= 0)
            {
                NameValue selected = PART_LISTVIEW.SelectedItem as NameValue;
                PART_SERACHTEXT.Text = selected.Name;
                SelectedItem = selected.Value;
                PART_DROPDOWN.IsOpen = false;
            }
        }

        /// <summary>
        /// Handles keys on the panel before its children do. Down first moves keyboard focus into
        /// the list. Up or Down then copies the name of the neighbouring entry into the text box
        /// while TextChanged is detached, so the preview neither refilters the list nor sets
        /// SelectedItem.
        /// </summary>
        private void PART_PANEL_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                if (e.Key == Key.Down && !PART_LISTVIEW.IsKeyboardFocusWithin)
                {
                    PART_LISTVIEW.Focus();
                }

                object nameobj = null;
                DependencyObject itemnow = GetFocusingItem(e.Key == Key.Down, ref nameobj);
                if (itemnow != null)
                {
                    NameValue nameValue = nameobj as NameValue;
                    PART_SERACHTEXT.TextChanged -= PART_SERACHTEXT_TextChanged;
                    PART_SERACHTEXT.Text = nameValue.Name;
                    PART_SERACHTEXT.TextChanged += PART_SERACHTEXT_TextChanged;
                }
            }

            // Return or Tab commits the entry whose container holds focus. If no list entry is
            // focused, nothing is committed and the key is left to its normal handling.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                object nameobj = null;
                DependencyObject itemnow = GetFocusedItem(ref nameobj);
                if (itemnow != null)
                {
                    NameValue nameValue = nameobj as NameValue;
                    PART_SERACHTEXT.Text = nameValue.Name;
                    SelectedItem = nameValue.Value;
                    PART_DROPDOWN.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Scans the items for the focused container and returns the container after it for Down or
        /// before it for Up, with objitem set to that data item. For example, with three entries
        /// and the second focused, Down gives the third and Up gives the first. Down on the last
        /// entry returns that same entry. ContainerFromItem yields null for an item without a
        /// generated container, and the caller then skips the update. An empty list returns null
        /// and leaves objitem untouched.
        /// </summary>
        private DependencyObject GetFocusingItem(bool isKeydown, ref object objitem)
        {
            if (PART_LISTVIEW.Items.Count > 0)
            {
                foreach (object item in PART_LISTVIEW.Items)
                {
                    objitem = item;
                    ListBoxItem curritem = (ListBoxItem)PART_LISTVIEW.ItemContainerGenerator.ContainerFromItem(item);
                    if (curritem != null && curritem.IsFocused)
                    {
                        if (isKeydown && PART_LISTVIEW.Items.IndexOf(item) + 1 <= PART_LISTVIEW.Items.Count - 1)
                        {
                            objitem = PART_LISTVIEW.Items[PART_LISTVIEW.Items.IndexOf(item) + 1];
                            return PART_LISTVIEW.ItemContainerGenerator.ContainerFromItem(objitem);
                        }
                        else if (isKeydown && PART_LISTVIEW.Items.IndexOf(item) == PART_LISTVIEW.Items.Count - 1)
                        {
                            return curritem;
                        }
                        else if (!isKeydown && PART_LISTVIEW.Items.IndexOf(item) - 1 >= 0)
                        {
                            objitem = PART_LISTVIEW.Items[PART_LISTVIEW.Items.IndexOf(item) - 1];
                            return PART_LISTVIEW.ItemContainerGenerator.ContainerFromItem(objitem);
                        }
                    }
                }
                // Reached when no container is focused or Up is pressed on the first entry, so
                // both cases land on the first item.
                objitem = PART_LISTVIEW.Items[0];
                return PART_LISTVIEW.ItemContainerGenerator.ContainerFromItem(PART_LISTVIEW.Items[0]);
            }
            return null;
        }

        /// <summary>
        /// Returns the container of the entry that holds focus and sets objitem to its data item;
        /// when no entry is focused, both come back null.
        /// </summary>
        private DependencyObject GetFocusedItem(ref object objitem)
        {
            objitem = null;
            foreach (object item in PART_LISTVIEW.Items)
            {
                ListBoxItem curritem = (ListBoxItem)PART_LISTVIEW.ItemContainerGenerator.ContainerFromItem(item);
                if (curritem != null && curritem.IsFocused)
                {
                    objitem = item;
                    return curritem;
                }
            }
            return null;
        }
    }
}
