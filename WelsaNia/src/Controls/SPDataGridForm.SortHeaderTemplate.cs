/*
 * Builds the view tree for one sortable column header cell inside SPDataGridForm and returns it as
 * the template's root object. The cell holds two alternative headers, one for the scrolling layout
 * and one for the fixed layout, and only one is visible at a time, based on the ancestor grid's
 * Scrollable value. Each header shows the column label and two stacked sort arrows, and a tap on
 * either header goes to root.Sort_Clicked. Converters are looked up by key through FindResource,
 * which searches parentValues first and then the application resources.
 */
using Xamarin.Forms;
using WelsaNia.Resources;

namespace WelsaNia.Controls
{
  public partial class SPDataGridForm : ContentView
  {
    private sealed partial class SortHeaderTemplate
    {
      /// <summary>
      /// Creates a fresh set of views on each call, so every header cell gets its own views. Row
      /// and column placement, label text, alignment and sort state all come from the cell's
      /// binding context.
      /// </summary>
      internal object LoadDataTemplate()
      {
        var cellGrid = new Grid
        {
          Padding = new Thickness(0d),
          RowSpacing = 0d
        };
        // Places the cell in the outer grid using the ColumnIndex and RowIndex of its binding
        // context, so one template can serve every header position.
        cellGrid.SetBinding(Grid.ColumnProperty, new Binding("ColumnIndex"));
        cellGrid.SetBinding(Grid.RowProperty, new Binding("RowIndex"));

        // Header shown while the grid scrolls
        var scrollableHeader = new StackLayout
        {
          Orientation = StackOrientation.Horizontal,
          VerticalOptions = LayoutOptions.Start,
          Padding = new Thickness(0d, 2d)
        };
        // Visible only when the ancestor grid's Scrollable value is true. The fixed header below
        // uses the inverse of the same value, so exactly one of the two is shown.
        scrollableHeader.SetBinding(VisualElement.IsVisibleProperty, ScrollableBinding());
        scrollableHeader.SetBinding(View.HorizontalOptionsProperty, new Binding("Alignment"));
        var scrollableTap = new TapGestureRecognizer();
        // Both headers share the same handler, so sorting acts the same in either layout.
        scrollableTap.Tapped += root.Sort_Clicked;
        scrollableHeader.GestureRecognizers.Add(scrollableTap);

        var scrollableCaption = new SPMLabel
        {
          VerticalOptions = LayoutOptions.Start,
          FontAttributes = FontAttributes.Bold,
          LineBreakMode = LineBreakMode.WordWrap
        };
        scrollableCaption.SetValue(Grid.ColumnProperty, 0);
        scrollableCaption.SetValue(Grid.RowProperty, 0);
        scrollableCaption.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding("TextAlignment"));
        scrollableCaption.SetBinding(SPMLabel.TextProperty, new Binding("Column.Label"));
        scrollableCaption.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
        // The converter gets the Scrollable value with the parameter "FontSizeText" and chooses
        // the caption size from them, so the size can follow the layout mode.
        scrollableCaption.SetBinding(Label.FontSizeProperty, ScrollableBinding(DataGridConverter(), "FontSizeText"));
        scrollableHeader.Children.Add(scrollableCaption);

        // Input transparency, cascaded to the arrow labels, lets a tap on the arrows fall through
        // to the header's tap recognizer.
        var scrollableSortIcons = new Grid
        {
          HorizontalOptions = LayoutOptions.Fill,
          InputTransparent = true,
          CascadeInputTransparent = true,
          Padding = new Thickness(0d),
          ColumnSpacing = 4d
        };
        // A single auto-sized row and column put both arrows in the same cell, one drawn over the
        // other.
        scrollableSortIcons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        scrollableSortIcons.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        // Bottom padding on the up arrow and top padding on the down arrow move the two
        // overlapping glyphs apart vertically.
        var scrollableSortUp = new SPMLabel
        {
          Padding = new Thickness(0d, 0d, 0d, 4d),
          HorizontalOptions = LayoutOptions.Start,
          VerticalOptions = LayoutOptions.Start
        };
        scrollableSortUp.SetValue(Grid.ColumnProperty, 0);
        scrollableSortUp.SetValue(Grid.RowProperty, 0);
        scrollableSortUp.SetValue(SPMLabel.IconProperty, WelsaNia.Fonts.IconFontCode.SortUp);
        scrollableSortUp.SetBinding(Label.FontSizeProperty, ScrollableBinding(DataGridConverter(), "FontSize"));
        // The converter maps the cell's Sort value with "Color_SortAsc" to a colour, so the up
        // arrow can stand out for an ascending sort. The down arrow uses "Color_SortDesc" in the
        // same way.
        scrollableSortUp.SetBinding(Label.TextColorProperty, new Binding("Sort", converter: DataGridConverter(), converterParameter: "Color_SortAsc"));
        scrollableSortIcons.Children.Add(scrollableSortUp);

        var scrollableSortDown = new SPMLabel
        {
          Padding = new Thickness(0d, 4d, 0d, 0d),
          HorizontalOptions = LayoutOptions.Start,
          VerticalOptions = LayoutOptions.Start
        };
        scrollableSortDown.SetValue(Grid.ColumnProperty, 0);
        scrollableSortDown.SetValue(Grid.RowProperty, 0);
        scrollableSortDown.SetValue(SPMLabel.IconProperty, WelsaNia.Fonts.IconFontCode.SortDown);
        scrollableSortDown.SetBinding(Label.FontSizeProperty, ScrollableBinding(DataGridConverter(), "FontSize"));
        scrollableSortDown.SetBinding(Label.TextColorProperty, new Binding("Sort", converter: DataGridConverter(), converterParameter: "Color_SortDesc"));
        scrollableSortIcons.Children.Add(scrollableSortDown);

        scrollableHeader.Children.Add(scrollableSortIcons);
        cellGrid.Children.Add(scrollableHeader);

        // Header shown while the grid is fixed
        var fixedHeader = new StackLayout
        {
          HorizontalOptions = LayoutOptions.FillAndExpand,
          VerticalOptions = LayoutOptions.Start,
          Orientation = StackOrientation.Horizontal,
          Padding = new Thickness(0d, 2d)
        };
        // Throws InvalidCastException if the resource found under this key is not an
        // IValueConverter. If no resource is found, a null converter is passed.
        fixedHeader.SetBinding(VisualElement.IsVisibleProperty, ScrollableBinding((IValueConverter)FindResource("InverseBooleanConverter")));
        var fixedTap = new TapGestureRecognizer();
        fixedTap.Tapped += root.Sort_Clicked;
        fixedHeader.GestureRecognizers.Add(fixedTap);

        // When GridAllowAlignment on Constants.Current matches "True", this trigger replaces the
        // FillAndExpand default with the cell's AlignmentNormal. Otherwise the fixed header fills
        // the width.
        var alignmentTrigger = new DataTrigger(typeof(StackLayout))
        {
          Binding = new Binding("GridAllowAlignment", source: Constants.Current),
          Value = "True"
        };
        // The Setter's Value is a Binding, so the trigger applies it as a binding to
        // AlignmentNormal on the cell context rather than as a constant.
        alignmentTrigger.Setters.Add(new Setter
        {
          Property = View.HorizontalOptionsProperty,
          Value = new Binding("AlignmentNormal")
        });
        fixedHeader.Triggers.Add(alignmentTrigger);

        var fixedCaption = new SPMLabel
        {
          HorizontalOptions = LayoutOptions.FillAndExpand,
          VerticalOptions = LayoutOptions.Start,
          FontAttributes = FontAttributes.Bold,
          LineBreakMode = LineBreakMode.WordWrap
        };
        fixedCaption.SetValue(Grid.ColumnProperty, 0);
        fixedCaption.SetValue(Grid.RowProperty, 0);
        fixedCaption.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding("TextAlignment"));
        fixedCaption.SetBinding(SPMLabel.TextProperty, new Binding("Column.Label"));
        // Unlike the scrollable header, the fixed header takes its colour and sizes straight from
        // Constants.Current, so they do not change with the Scrollable value.
        fixedCaption.SetBinding(Label.TextColorProperty, new Binding("TextColorDark", source: Constants.Current));
        fixedCaption.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
        fixedHeader.Children.Add(fixedCaption);

        var fixedSortIcons = new Grid
        {
          InputTransparent = true,
          CascadeInputTransparent = true,
          Padding = new Thickness(0d)
        };
        fixedSortIcons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        fixedSortIcons.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var fixedSortUp = new SPMLabel
        {
          Padding = new Thickness(0d, 0d, 5d, 4d),
          HorizontalOptions = LayoutOptions.Start,
          VerticalOptions = LayoutOptions.Start
        };
        fixedSortUp.SetValue(Grid.ColumnProperty, 0);
        fixedSortUp.SetValue(Grid.RowProperty, 0);
        fixedSortUp.SetValue(SPMLabel.IconProperty, WelsaNia.Fonts.IconFontCode.SortUp);
        fixedSortUp.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Small", source: Constants.Current));
        fixedSortUp.SetBinding(Label.TextColorProperty, new Binding("Sort", converter: DataGridConverter(), converterParameter: "Color_SortAsc"));
        fixedSortIcons.Children.Add(fixedSortUp);

        var fixedSortDown = new SPMLabel
        {
          Padding = new Thickness(0d, 4d, 5d, 0d),
          HorizontalOptions = LayoutOptions.Start,
          VerticalOptions = LayoutOptions.Start
        };
        fixedSortDown.SetValue(Grid.ColumnProperty, 0);
        fixedSortDown.SetValue(Grid.RowProperty, 0);
        fixedSortDown.SetValue(SPMLabel.IconProperty, WelsaNia.Fonts.IconFontCode.SortDown);
        fixedSortDown.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Small", source: Constants.Current));
        fixedSortDown.SetBinding(Label.TextColorProperty, new Binding("Sort", converter: DataGridConverter(), converterParameter: "Color_SortDesc"));
        fixedSortIcons.Children.Add(fixedSortDown);

        fixedHeader.Children.Add(fixedSortIcons);
        cellGrid.Children.Add(fixedHeader);
        return cellGrid;
      }

      /// <summary>
      /// With no arguments it yields the raw Scrollable value. With a converter and parameter it
      /// turns that value into something else, such as a font size.
      /// </summary>
      private static Binding ScrollableBinding(IValueConverter converter = null, object converterParameter = null)
      {
        // The source is the nearest SPDataGridForm ancestor, not the cell's own context, so the
        // binding path resolves against the grid rather than the row item.
        return new Binding("Scrollable",
          converter: converter,
          converterParameter: converterParameter,
          source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPDataGridForm)));
      }

      /// <summary>
      /// Looked up again on every call rather than cached. Returns null if the key is not found,
      /// and the cast throws if the resource is another type.
      /// </summary>
      private IValueConverter DataGridConverter()
      {
        return (IValueConverter)FindResource("SPDataGridConverter");
      }

      /// <summary>
      /// The first VisualElement in parentValues whose own Resources contain the key wins. Entries
      /// that are not VisualElements are skipped.
      /// </summary>
      private object FindResource(string key)
      {
        foreach (var parent in parentValues)
        {
          if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
            return value;
        }
        // Falls back to the application resources, and returns null when Application.Current is
        // null or the key is absent there too.
        object applicationValue = null;
        Application.Current?.Resources.TryGetValue(key, out applicationValue);
        return applicationValue;
      }
    }
  }
}
