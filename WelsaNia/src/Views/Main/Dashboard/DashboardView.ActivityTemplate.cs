/*
 * Builds the item template for the dashboard's activity list. Each item is a transparent SPButton
 * wrapping a grid of four columns and two rows, holding an icon, a bold title, a row with a status
 * mark and a subtitle, and a relative date. Every child view is input-transparent, so taps reach
 * the button, whose Clicked event goes to Activity_Clicked. Converters are read from this view's
 * Resources each time an item is built, and font sizes bind to Constants.Current instead of the
 * item.
 */
using WelsaNia.Controls;
using WelsaNia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Dashboard
{
    public partial class DashboardView : ContentView
    {
		private DataTemplate LoadDataTemplate()
		{
			// The factory runs for each item the list creates, so every item gets its own views.
			// Bindings without a source resolve against that item as binding context.
			return new DataTemplate(() =>
			{
				var iconImage = new FFImageLoading.Svg.Forms.SvgCachedImage{
					InputTransparent = true, 
					HeightRequest = 30, 
					WidthRequest = 30
				};
				Grid.SetColumn(iconImage, 0);
				Grid.SetRow(iconImage, 0);
				// Spanning both rows keeps the icon beside the title and the subtitle row.
				Grid.SetRowSpan(iconImage, 2);
				iconImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty,
					new Binding("Icon", BindingMode.OneWay,
						converter: (IValueConverter)this.Resources["IconConverter"]));

				var titleLabel = new SPMLabel{
					InputTransparent = true,
					VerticalTextAlignment = TextAlignment.Center, 
					LineBreakMode = LineBreakMode.NoWrap,
					FontAttributes = FontAttributes.Bold,
					Triggers = {
						new DataTrigger(typeof(SPMLabel))
						{
							// The trigger compares the converter's output with the string "True".
							// On a match the title takes both rows and fills vertically; otherwise
							// it stays in row 0.
							Binding = new Binding("Subtitle",
								converter: (IValueConverter)this.Resources["StringIsNotNullBooleanConverter"]),
							Value = "True",
							Setters = {
								new Setter{
									Property = View.VerticalOptionsProperty,
									Value = LayoutOptions.FillAndExpand
								}, 
								new Setter{
									Property = Grid.RowSpanProperty,
									Value = 2
								}
							}
						}
					}
				};
				Grid.SetColumn(titleLabel, 1);
				// Spanning columns 1 and 2 lets the title grow into the star-sized column, while
				// the date keeps column 3.
				Grid.SetColumnSpan(titleLabel, 2);
				Grid.SetRow(titleLabel, 0);
				titleLabel.SetBinding(SPMLabel.TextProperty, new Binding("Title", BindingMode.Default));
				titleLabel.SetBinding(Label.FontSizeProperty,
					new Binding("FontSize_Normal", source: Constants.Current));

				var statusLabel = new SPMLabel{
					Padding = new Thickness(1.5, 1, 3, 0),
					InputTransparent = true,
					VerticalTextAlignment = TextAlignment.Center, 
					Icon = Fonts.IconFontCode.Bookmark,
					LineBreakMode = LineBreakMode.NoWrap
				};
				// Both status bindings pass the whole item through the same converter, and the
				// parameter selects whether it yields visibility or a color.
				statusLabel.SetBinding(VisualElement.IsVisibleProperty,
					new Binding(".", converter: (IValueConverter)this.Resources["ActivityStyleConverter"],
						converterParameter: "HasStatusColor"));
				statusLabel.SetBinding(Label.TextColorProperty,
					new Binding(".", converter: (IValueConverter)this.Resources["ActivityStyleConverter"],
						converterParameter: "StatusColor"));
				statusLabel.SetBinding(Label.FontSizeProperty,
					new Binding("FontSize_Medium", source: Constants.Current));

				var subtitleLabel = new SPMLabel{
					InputTransparent = true,
					VerticalTextAlignment = TextAlignment.Center, 
					LineBreakMode = LineBreakMode.NoWrap
				};
				subtitleLabel.SetBinding(SPMLabel.TextProperty, new Binding("Subtitle", BindingMode.Default));
				subtitleLabel.SetBinding(Label.FontSizeProperty,
					new Binding("FontSize_Normal", source: Constants.Current));

				var subtitleLayout = new StackLayout{
					Spacing = 0, 
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(0), 
					VerticalOptions = LayoutOptions.FillAndExpand, 
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Children = {
						statusLabel,
						subtitleLabel
					}
				};
				Grid.SetColumn(subtitleLayout, 1);
				Grid.SetRow(subtitleLayout, 1);
				// This row's visibility follows Subtitle through its own converter, separate from
				// the title trigger above.
				subtitleLayout.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("Subtitle", 
						converter: (IValueConverter)this.Resources["StringIsNullBooleanConverter"]));

				var dateLabel = new SPMLabel{
					InputTransparent = true,
					VerticalTextAlignment = TextAlignment.End, 
					HorizontalTextAlignment = TextAlignment.End
				};
				Grid.SetColumn(dateLabel, 3);
				Grid.SetRow(dateLabel, 0);
				// The date text is bottom- and right-aligned in column 3 of row 0.
				dateLabel.SetBinding(SPMLabel.TextProperty,
					new Binding("LastModifiedDate", 
						converter: (IValueConverter)this.Resources["TimeAgoConverter"]));
				// A dynamic resource lets the label follow later changes to PlaceholderColor.
				dateLabel.SetDynamicResource(Label.TextColorProperty, "PlaceholderColor");
				dateLabel.SetBinding(Label.FontSizeProperty,
					new Binding("FontSize_Micro", source: Constants.Current));

				var button = new SPButton(){
					Color = Color.Transparent,
					ContentPadding = new Thickness(0, 5),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Content = new Grid(){
						Padding = new Thickness(0), 
						RowSpacing = 2,
						ColumnDefinitions = {
							new ColumnDefinition{ Width = GridLength.Auto }, 
							new ColumnDefinition{ Width = GridLength.Auto }, 
							new ColumnDefinition{ Width = GridLength.Star }, 
							new ColumnDefinition{ Width = GridLength.Auto } },
						RowDefinitions = {
							new RowDefinition{ Height = GridLength.Star }, 
							new RowDefinition{ Height = GridLength.Star }
						},
						Children = {
							iconImage, 
							titleLabel, 
							subtitleLayout,
							dateLabel
						}
					}
				};
				// The handler is attached inside the factory, so each generated button is wired.
				button.Clicked += Activity_Clicked;
				return button;
			});
		}
    }
}
