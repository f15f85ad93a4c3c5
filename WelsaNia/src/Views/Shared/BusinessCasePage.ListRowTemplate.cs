/*
 * Builds the row template for BusinessCaseList. Each row is an SPButton wrapping a three-column,
 * five-row grid. The grid's top line holds an icon, a title and the time since last change, with a
 * status bookmark and a subtitle on the line below and a thin separator at the bottom. Text binds
 * to ListItem properties of the row's binding context, while font sizes bind to Constants.Current.
 * A click on a row's button goes to Activity_Click.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using PortableLibrary;
using SPiModelCore.Models;
using WelsaNia.Controls;
using WelsaNia.Fonts;
using WelsaNia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace WelsaNia.Views.Shared
{
    public partial class BusinessCasePage
    {
        /// <summary>
        /// Replaces the list's item template. The factory lambda builds a new set of controls and
        /// converters each time the list asks it for a row.
        /// </summary>
        public void LoadData(BusinessCaseType businessCaseType)
        {
            BusinessCaseList.ItemTemplate = new DataTemplate(() =>
            {
                // Rows 0 and 3 are fixed 6-unit spacers, rows 1 and 2 carry the content, and row 4
                // holds the separator. The star middle column takes whatever width the two
                // auto-sized outer columns leave.
                var grid = new Grid
                {
                    Padding = new Thickness(10, 0),
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = GridLength.Auto},
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition {Width = GridLength.Auto},
                    },
                    RowDefinitions =
                    {
                        new RowDefinition {Height = new GridLength(6)},
                        new RowDefinition {Height = GridLength.Auto},
                        new RowDefinition {Height = GridLength.Auto},
                        new RowDefinition {Height = new GridLength(6)},
                        new RowDefinition {Height = GridLength.Auto},
                    }
                };

                var icon = new SvgCachedImage { HeightRequest = 12, WidthRequest = 12 };
                // IconConverter turns the item's Icon value into the image source for the 12×12
                // SVG.
                icon.SetBinding(CachedImage.SourceProperty,
                    new Binding(nameof(ListItem.Icon), BindingMode.TwoWay, new IconConverter()));
                grid.Children.Add(icon, 0, 1);

                var title = new SPMLabel
                {
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                title.SetBinding(SPMLabel.TextProperty, new Binding(nameof(ListItem.Title)));
                // The explicit source makes the font size come from Constants.Current rather than
                // from the row item, unlike the text binding above.
                title.SetBinding(Label.FontSizeProperty, new Binding(nameof(Constants.FontSize_Small), source: Constants.Current));
                grid.Children.Add(title, 1, 1);

                var lastModified = new SPMLabel
                {
                    InputTransparent = true,
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End
                };
                // TimeAgoConverter turns LastModifiedDate into the text shown. The label sits
                // bottom-right in the auto-sized third column.
                lastModified.SetBinding(SPMLabel.TextProperty, new Binding(nameof(ListItem.LastModifiedDate), converter: new TimeAgoConverter()));
                lastModified.SetDynamicResource(Label.TextColorProperty, "PlaceholderColor");
                lastModified.SetBinding(Label.FontSizeProperty, new Binding(nameof(Constants.FontSize_Micro), source: Constants.Current));
                grid.Children.Add(lastModified, 2, 1);

                var status = new SPMLabel
                {
                    InputTransparent = true,
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(1.5, 1, 3, 0),
                    Icon = IconFontCode.Bookmark,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                // The "." path hands the whole row item to ActivityStyleConverter, and the
                // parameter picks the result: "HasStatusColor" for visibility here, "StatusColor"
                // for the colour on the next line.
                status.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: new ActivityStyleConverter(), converterParameter: "HasStatusColor"));
                status.SetBinding(Label.TextColorProperty, new Binding(".", converter: new ActivityStyleConverter(), converterParameter: "StatusColor"));
                status.SetBinding(Label.FontSizeProperty, new Binding(nameof(Constants.FontSize_Medium), source: Constants.Current));
                grid.Children.Add(status, 0, 2);

                var subtitle = new SPMLabel
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                subtitle.SetBinding(SPMLabel.TextProperty, new Binding(nameof(ListItem.Subtitle)));
                subtitle.SetBinding(Label.FontSizeProperty, new Binding(nameof(Constants.FontSize_Normal), source: Constants.Current));
                grid.Children.Add(subtitle, 1, 2);

                var separator = new Line
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 0.5
                };
                separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightSeparatorColor");
                // The span overload takes left, right, top and bottom with exclusive right and
                // bottom edges, so the line covers columns 0 to 2 in row 4 only.
                grid.Children.Add(separator, 0, 3, 4, 5);

                var button = new SPButton
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Transparent colour and zero content padding make the grid fill the button with
                // no visible button chrome.
                button.SetValue(SPButton.ColorProperty, Color.Transparent);
                button.Clicked += Activity_Click;
                button.SetValue(SPButton.ContentPaddingProperty, new Thickness(0));
                button.SetValue(SPButton.ContentProperty, grid);
                return button;
            });
        }
    }
}
