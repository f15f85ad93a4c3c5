/*
 * Builds the visual tree for one business-case tile on the dashboard in code and returns its root
 * as an object. The nested template class keeps the owning dashboard and an array of parent
 * objects. LoadDataTemplate nests a padded StackLayout, a shadowed Frame, and a transparent
 * SPButton wired to the dashboard's BusinessCase_Click. Inside the button is a grid with an icon,
 * a title and a description, bound to Icon, Title and Description on the current binding context.
 * FindResource supplies the icon converter by searching the parent array before the application's
 * resources, so root and parentValues must both be set before LoadDataTemplate runs.
 */
namespace WelsaNia.Views.Main.Dashboard
{
	using System;
	using FFImageLoading.Forms;
	using FFImageLoading.Svg.Forms;
	using Xamarin.Forms;

	public partial class DashboardView : global::Xamarin.Forms.ContentView {
        
        private sealed class BusinessCaseTileTemplate {
            /// <summary>
            /// FindResource searches this array in order, and the first VisualElement whose
            /// Resources hold the key wins. Entries that are not VisualElements are skipped, and a
            /// null array makes the lookup throw.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Each tile's button subscribes its Clicked event to this dashboard's handler, so this
            /// must not be null when a tile is built.
            /// </summary>
            internal DashboardView root;
            
            /// <summary>
            /// Every call creates a fresh set of controls, so tiles never share views; only the
            /// click handler and the converter instance found by FindResource are common to them.
            /// </summary>
            internal object LoadDataTemplate() {
                StackLayout layout6 = new StackLayout();
                layout6.SetValue(Layout.PaddingProperty, new Thickness(10D));

                Frame frame = new Frame();
                frame.SetValue(Layout.PaddingProperty, new Thickness(0D));
                frame.SetValue(Frame.HasShadowProperty, true);
                frame.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);

                global::WelsaNia.Controls.SPButton spButton = new global::WelsaNia.Controls.SPButton();
                // Because the handler is attached per created button, all tiles route their clicks
                // to the same method on root.
                spButton.Clicked += root.BusinessCase_Click;
                spButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
                spButton.SetValue(global::WelsaNia.Controls.SPButton.ContentPaddingProperty, new Thickness(0D, 10D));
                spButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                spButton.SetValue(Layout.PaddingProperty, new Thickness(0D));
                spButton.SetValue(global::WelsaNia.Controls.SPButton.ColorProperty, Color.Transparent);

                StackLayout contentLayout = new StackLayout();
                contentLayout.SetValue(Layout.PaddingProperty, new Thickness(0D));
                contentLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                contentLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);

                Grid grid = new Grid();
                grid.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                grid.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                grid.SetValue(Layout.PaddingProperty, new Thickness(0D, 5D));
                grid.SetValue(Grid.RowSpacingProperty, 0D);
                grid.SetValue(Grid.ColumnSpacingProperty, 0D);
                // The grid has one auto-width column and four rows. Row 0 holds the icon, row 1 is
                // an empty 2-unit gap, row 2 holds the title and row 3 the description. With row
                // spacing set to 0, that 2-unit row is the only vertical gap between icon and
                // title.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2D) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                SvgCachedImage image = new SvgCachedImage();
                image.SetValue(Grid.ColumnProperty, 0);
                image.SetValue(Grid.RowProperty, 0);
                // The image and both labels are input-transparent, so taps on them fall through to
                // the enclosing SPButton and still raise BusinessCase_Click.
                image.SetValue(VisualElement.InputTransparentProperty, true);
                image.SetValue(CachedImage.BitmapOptimizationsProperty, new Nullable<bool>(true));
                // The converter is looked up once per tile when the tree is built. If no resource
                // is found, the cast of null yields null and the binding passes Icon through
                // unconverted. A resource of another type makes the cast throw.
                image.SetBinding(CachedImage.SourceProperty, new Binding("Icon", BindingMode.OneWay, (IValueConverter)FindResource("IconConverter")));
                image.SetValue(VisualElement.HeightRequestProperty, 90D);
                image.SetValue(VisualElement.WidthRequestProperty, 90D);
                image.SetValue(View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
                image.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                grid.Children.Add(image);

                global::WelsaNia.Controls.SPMLabel sPMLabel = new global::WelsaNia.Controls.SPMLabel();
                sPMLabel.SetValue(Grid.ColumnProperty, 0);
                sPMLabel.SetValue(Grid.RowProperty, 2);
                sPMLabel.SetValue(VisualElement.InputTransparentProperty, true);
                sPMLabel.SetBinding(global::WelsaNia.Controls.SPMLabel.TextProperty, new Binding("Title"));
                sPMLabel.SetValue(global::WelsaNia.Controls.SPMLabel.IsTitleProperty, true);
                sPMLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
                // The font size is read from FontSize_Large on the shared Constants.Current
                // object, not from the tile's item.
                sPMLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Large", source: global::WelsaNia.Resources.Constants.Current));
                sPMLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
                sPMLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                sPMLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                sPMLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                grid.Children.Add(sPMLabel);

                global::WelsaNia.Controls.SPMLabel sPMLabel1 = new global::WelsaNia.Controls.SPMLabel();
                sPMLabel1.SetValue(Grid.ColumnProperty, 0);
                sPMLabel1.SetValue(Grid.RowProperty, 3);
                sPMLabel1.SetValue(VisualElement.InputTransparentProperty, true);
                sPMLabel1.SetBinding(global::WelsaNia.Controls.SPMLabel.TextProperty, new Binding("Description"));
                sPMLabel1.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Small", source: global::WelsaNia.Resources.Constants.Current));
                sPMLabel1.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
                sPMLabel1.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                sPMLabel1.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                sPMLabel1.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                grid.Children.Add(sPMLabel1);

                // The tree is assembled inside-out: grid into content layout, content layout into
                // button, button into frame, frame into the outer padded layout.
                contentLayout.Children.Add(grid);
                spButton.SetValue(global::WelsaNia.Controls.SPButton.ContentProperty, contentLayout);
                frame.SetValue(ContentView.ContentProperty, spButton);
                layout6.Children.Add(frame);
                return layout6;
            }

            /// <summary>
            /// Returns the first match, checking the parent array before application-level
            /// resources and returning null when neither has the key.
            /// </summary>
            private object FindResource(string key) {
                foreach (object parent in parentValues) {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value)) {
                        return value;
                    }
                }
                // Used only when no parent element defines the key; Application.Current being null
                // also leads to the null result.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue)) {
                    return appValue;
                }
                return null;
            }
        }
        
        private sealed partial class le {
            internal object[] parentValues;
            internal DashboardView root;
        }
    }
}
