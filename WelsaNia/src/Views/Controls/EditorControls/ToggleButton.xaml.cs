/*
 * A bindable editor control that shows the items of DataSource as a horizontally scrolling row of
 * toggles and keeps one SelectedItem. Setting SelectedItem runs a handler that finds the item's
 * position in DataSource and stores it in SelectedIndex. The handler then scrolls ToggleScrollView
 * so the matching child is fully in view, raises a change for Value and calls Validate(true).
 * Value reads the property named by ValueMember from the selected item. The other bindable
 * properties hold caption styling, validation messages and state flags; Visible is copied into
 * IsVisible, and CaptionAlignment drives the computed CaptionHorizontalOption.
 */
using Syncfusion.XForms.Buttons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;
using WelsaNia.Services;
using Xamarin.Forms;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class ToggleButton : StackLayout, IEditorControl
    {
        private bool suspendValidate;

        public ToggleButton()
        {
            InitializeComponent();

            // Links CaptionColor to the "TextColorDark" resource entry, so the caption colour
            // follows that resource when it changes.
            SetDynamicResource(CaptionColorProperty, "TextColorDark");
        }

        #region IEditorControl implementation

        public event Validating_EventHandler Validating;

        public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(ToggleButton), null);
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly BindableProperty VisibleProperty = BindableProperty.Create(nameof(Visible), typeof(bool), typeof(ToggleButton), null, propertyChanged: Visible_Changed);
        /// <summary>
        /// Copies the new Visible value into the layout's own IsVisible, so binding Visible shows
        /// or hides the whole control, caption included.
        /// </summary>
        private static void Visible_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable != null)
            {
                var control = bindable as ToggleButton;
                if (control != null)
                {
                    control.IsVisible = (bool)newValue;
                }
            }
        }
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        public static readonly BindableProperty EnabledProperty = BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(ToggleButton), null);
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ToggleButton), null);
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(ToggleButton), null);
        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        /// <summary>
        /// Read-only and computed from SelectedItem: null when nothing is selected, otherwise the
        /// value of the public property named by ValueMember, found by reflection on the item's
        /// runtime type. For example, a selected item whose Id is 5 gives 5 when ValueMember is
        /// "Id". ValueMember must name a readable property of that type.
        /// </summary>
        public object Value
        {
            get
            {
                if (this.SelectedItem != null)
                {
                    var item = this.SelectedItem;

                    if (((dynamic)item) != null)
                    {
                        return item.GetType().GetProperty(this.ValueMember).GetValue(item, null);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
        #region Control Properties

        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption), typeof(string), typeof(ToggleButton), null);
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(nameof(HelpText), typeof(string), typeof(ToggleButton), null);
        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }

        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(nameof(Required), typeof(bool), typeof(ToggleButton), null);
        public bool Required
        {
            get { return (bool)GetValue(RequiredProperty); }
            set { SetValue(RequiredProperty, value); }
        }

        public static readonly BindableProperty ValidationErrorsProperty = BindableProperty.Create(nameof(ValidationErrors), typeof(IEnumerable<string>), typeof(ToggleButton), null);
        public IEnumerable<string> ValidationErrors
        {
            get { return (IEnumerable<string>)GetValue(ValidationErrorsProperty); }
            set { SetValue(ValidationErrorsProperty, value); }
        }

        public static readonly BindableProperty ValidationWarningsProperty = BindableProperty.Create(nameof(ValidationWarnings), typeof(IEnumerable<string>), typeof(ToggleButton), null);
        public IEnumerable<string> ValidationWarnings
        {
            get { return (IEnumerable<string>)GetValue(ValidationWarningsProperty); }
            set { SetValue(ValidationWarningsProperty, value); }
        }

        public static readonly BindableProperty ControlColorProperty = BindableProperty.Create(nameof(ControlColor), typeof(Color), typeof(ToggleButton), null);
        public Color ControlColor
        {
            get { return (Color)GetValue(ControlColorProperty); }
            set { SetValue(ControlColorProperty, value); }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ToggleButton), null);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(nameof(CaptionColor), typeof(Color), typeof(ToggleButton), null);
        public Color CaptionColor
        {
            get { return (Color)GetValue(CaptionColorProperty); }
            set { SetValue(CaptionColorProperty, value); }
        }

        public static readonly BindableProperty CaptionAlignmentProperty = BindableProperty.Create(nameof(CaptionAlignment), typeof(TextAlignment), typeof(ToggleButton), null, propertyChanged: CaptionAlignment_PropertyChanged);
        /// <summary>
        /// CaptionHorizontalOption has no backing store, so this handler raises its change whenever
        /// CaptionAlignment changes; without it, bindings to the option would keep the old layout.
        /// </summary>
        private static void CaptionAlignment_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ToggleButton;
            if (control != null)
            {
                control.OnPropertyChanged(nameof(CaptionHorizontalOption));
            }
        }
        public TextAlignment CaptionAlignment
        {
            get { return (TextAlignment)GetValue(CaptionAlignmentProperty); }
            set { SetValue(CaptionAlignmentProperty, value); }
        }

        /// <summary>
        /// Maps Start to Start and Center to Center, and anything else, End included, to End.
        /// </summary>
        public LayoutOptions CaptionHorizontalOption
        {
            get
            {
                if (CaptionAlignment == TextAlignment.Start)
                {
                    return LayoutOptions.Start;
                }
                if (CaptionAlignment == TextAlignment.Center)
                {
                    return LayoutOptions.Center;
                }
                return LayoutOptions.End;
            }
        }

        public static readonly BindableProperty CaptionFontAttributesProperty = BindableProperty.Create(nameof(CaptionFontAttributes), typeof(FontAttributes), typeof(ToggleButton), null);
        public FontAttributes CaptionFontAttributes
        {
            get { return (FontAttributes)GetValue(CaptionFontAttributesProperty); }
            set { SetValue(CaptionFontAttributesProperty, value); }
        }

        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(nameof(CaptionFontSize), typeof(double), typeof(ToggleButton), null);
        /// <summary>
        /// The converter lets XAML give named font sizes as well as plain numbers.
        /// </summary>
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        public double CaptionFontSize
        {
            get { return (double)GetValue(CaptionFontSizeProperty); }
            set { SetValue(CaptionFontSizeProperty, value); }
        }

        #endregion

        #region Control Specific Properties

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ToggleButton), null, propertyChanged: SelectedItem_PropertyChanged);
        /// <summary>
        /// The property callback cannot await, so this async void handler runs to its first await
        /// and finishes later. The scroll and the calls to OnPropertyChanged and Validate therefore
        /// run after SetValue has already returned.
        /// </summary>
        private static async void SelectedItem_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toggleButton = bindable as ToggleButton;
            if (toggleButton != null)
            {
                // Starts at -1 so that currentIndex + 1 is the zero-based position of the match.
                // For a DataSource of [A, B, C] and newValue C, the count moves to 0 at A and 1 at
                // B, and the match at C sets SelectedIndex to 2. When nothing matches,
                // SelectedIndex keeps its earlier value.
                int currentIndex = -1;

                // With no DataSource there is nothing to search, so the handler returns without
                // raising Value or validating.
                if (toggleButton.DataSource == null)
                {
                    return;
                }
                // DataSource is typed as object but enumerated through dynamic, so at runtime it
                // must be enumerable. Items are compared to newValue with the == operator rather
                // than Equals.
                dynamic datasource = toggleButton.DataSource;
                foreach (var item in datasource)
                {
                    if (item == newValue)
                    {
                        toggleButton.SelectedIndex = currentIndex + 1;
                        break;
                    }
                    currentIndex++;
                }
                if (toggleButton.SelectedItem != null)
                {
                    // Scrolls only when the content is a StackLayout with enough children for
                    // SelectedIndex. For example, an index of 2 needs at least three children.
                    if (toggleButton.ToggleScrollView.Content is StackLayout layout && layout.Children.Count >= (toggleButton.SelectedIndex + 1))
                    {
                        var viewScrollTo = layout.Children[toggleButton.SelectedIndex];
                        if (viewScrollTo != null)
                        {
                            // The 50 ms pause comes before ScrollX, the child's measured width and
                            // its X are read, so those values come from the layout at that later
                            // moment.
                            await Task.Delay(50);
                            var leftX = toggleButton.ToggleScrollView.ScrollX;
                            var toggleViewWidth = viewScrollTo.Measure(toggleButton.ToggleScrollView.Width, toggleButton.ToggleScrollView.Height, MeasureFlags.IncludeMargins).Request.Width;
                            var viewScrollToX = viewScrollTo.X;

                            // If the child's left edge lies left of the visible start, it is
                            // scrolled to align at the start. If its right edge, X plus measured
                            // width, lies past ScrollX plus ShimmerView.Width, it is aligned at
                            // the end. For example, with ScrollX 100, a view width of 300 and a
                            // child at X 350 that is 80 wide, 430 > 400 gives an End scroll. A
                            // child already in view causes no scroll.
                            if (leftX > viewScrollToX)
                            {
                                await toggleButton.ToggleScrollView.ScrollToAsync(viewScrollTo, ScrollToPosition.Start, false);
                            }
                            else if (leftX + toggleButton.ShimmerView.Width < viewScrollToX + toggleViewWidth)
                            {
                                await toggleButton.ToggleScrollView.ScrollToAsync(viewScrollTo, ScrollToPosition.End, false);
                            }
                        }
                    }
                }
                // Value is derived from SelectedItem, so bindings to it are told to re-read it.
                // This runs on every handled change, even when no scroll happened.
                toggleButton.OnPropertyChanged(nameof(Value));
                toggleButton.Validate(true);
            }
        }
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly BindableProperty DisplayMemberProperty = BindableProperty.Create(nameof(DisplayMember), typeof(string), typeof(ToggleButton), null);
        public string DisplayMember
        {
            get { return (string)GetValue(DisplayMemberProperty); }
            set { SetValue(DisplayMemberProperty, value); }
        }

        public static readonly BindableProperty ValueMemberProperty = BindableProperty.Create(nameof(ValueMember), typeof(string), typeof(ToggleButton), null);
        public string ValueMember
        {
            get { return (string)GetValue(ValueMemberProperty); }
            set { SetValue(ValueMemberProperty, value); }
        }

        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(object), typeof(ToggleButton), null); 
        /// <summary>
        /// The collection searched when SelectedItem changes, and the source of the positions used
        /// for SelectedIndex and scrolling.
        /// </summary>
        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ToggleButton), null);
        /// <summary>
        /// Written by the SelectedItem handler. It has no change callback, so setting it directly
        /// does not change SelectedItem or scroll the row.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        #endregion
    }
}
