/*
 * Builds the DataTemplate for one document-transfer row in a list: each item becomes a ViewCell
 * holding a three-column, two-row grid with an icon, a bold title, a status icon and text, and a
 * relative modification time. The icon, title and status values all bind to the whole row item
 * through DocumentTransferStyleConverter, and the converter parameter ("Icon", "Title",
 * "StatusColor", "StatusText") picks which value it returns. Font sizes bind instead to the shared
 * Constants.Current object. The grid and each label and image set InputTransparent, so taps on
 * them are not handled by those controls.
 */
using System;
using Xamarin.Forms;

namespace WelsaNia.Views.Main.DocumentTransfer
{
    public partial class DocumentTransferView : ContentView
    {
        /// <summary>
        /// The lambda is the template's factory, run whenever a cell is created, so each row gets
        /// fresh controls and its own converter instances rather than sharing them across rows.
        /// </summary>
        private DataTemplate LoadDataTemplate() => new DataTemplate(() =>
        {
            // Columns are auto (icon), star (title and status) and auto (time), so the middle
            // column takes whatever width the outer two leave; the two star rows split the height
            // equally.
            var grid = new Grid
            {
                InputTransparent = true,
                Padding = 10d,
                RowSpacing = 2,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto") },
                    new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                    new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto") }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                    new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") }
                }
            };
            var SourceIcon = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                InputTransparent = true,
                HeightRequest = 30.0D,
                WidthRequest = 30.0D,
            };
            Grid.SetColumn(SourceIcon, 0);
            Grid.SetRow(SourceIcon, 0);
            // Spanning both rows keeps the icon beside both the title line and the status line.
            Grid.SetRowSpan(SourceIcon, 2);
            // Path "." hands the entire row item to the converter, and the "Icon" parameter makes
            // it produce the image source.
            SourceIcon.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding(".", BindingMode.Default, new Converter.DocumentTransferStyleConverter(), "Icon"));
            grid.Children.Add(SourceIcon);
            var Title = new WelsaNia.Controls.SPMLabel
            {
                InputTransparent = true,
                VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                LineBreakMode = LineBreakMode.NoWrap
            };
            Grid.SetColumn(Title, 1);
            // Spanning columns 1 and 2 puts the title in the same row-0 cell as the time label
            // added later, so a long title can run under it.
            Grid.SetColumnSpan(Title, 2);
            Grid.SetRow(Title, 0);
            Title.SetBinding(WelsaNia.Controls.SPMLabel.TextProperty, new Binding(".", BindingMode.Default, new Converter.DocumentTransferStyleConverter(), "Title"));
            // Font sizes bind to the shared WelsaNia.Resources.Constants.Current object as the
            // binding source, not the row item, so one settings object drives text size in every
            // row.
            Title.SetBinding(Xamarin.Forms.Label.FontSizeProperty, new Binding("FontSize_Normal", BindingMode.Default, null, null, null, WelsaNia.Resources.Constants.Current));
            // The converter turns "Bold" into FontAttributes.Bold; this is a fixed value, not a
            // binding.
            Title.SetValue(Xamarin.Forms.Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
            grid.Children.Add(Title);
            var statusStack = new StackLayout
            {
                Spacing = 0.0D,
                Orientation = StackOrientation.Horizontal,
                Padding = 0.0D,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Only column 1 is used on row 1, so the time column stays empty on the status line.
            Grid.SetColumn(statusStack, 1);
            Grid.SetRow(statusStack, 1);
            var StatusIcon = new WelsaNia.Controls.SPMLabel
            {
                InputTransparent = true,
                VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                Padding = new Thickness(1.5, 1d, 3d, 0d),
                Icon = Fonts.IconFontCode.Bookmark,
                LineBreakMode = LineBreakMode.NoWrap
            };
            // The glyph is fixed to Bookmark; only its colour changes per item, via the
            // "StatusColor" parameter.
            StatusIcon.SetBinding(Xamarin.Forms.Label.TextColorProperty, new Binding(".", BindingMode.Default, new Converter.DocumentTransferStyleConverter(), "StatusColor"));
            // The status icon uses FontSize_Medium while the status text beside it uses
            // FontSize_Normal.
            StatusIcon.SetBinding(Xamarin.Forms.Label.FontSizeProperty, new Binding("FontSize_Medium", BindingMode.Default, null, null, null, WelsaNia.Resources.Constants.Current));
            statusStack.Children.Add(StatusIcon);
            var statusText = new WelsaNia.Controls.SPMLabel
            {
                InputTransparent = true,
                VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                LineBreakMode = LineBreakMode.NoWrap
            };
            statusText.SetBinding(WelsaNia.Controls.SPMLabel.TextProperty, new Binding(".", BindingMode.Default, new Converter.DocumentTransferStyleConverter(), "StatusText"));
            statusText.SetBinding(Xamarin.Forms.Label.FontSizeProperty, new Binding("FontSize_Normal", BindingMode.Default, null, null, null, WelsaNia.Resources.Constants.Current));
            statusStack.Children.Add(statusText);
            grid.Children.Add(statusStack);
            var updateTimer = new WelsaNia.Controls.SPMLabel
            {
                InputTransparent = true
            };
            Grid.SetColumn(updateTimer, 2);
            Grid.SetRow(updateTimer, 0);
            // Unlike the other item bindings, this one reads the LastModifiedDate property
            // directly, and TimeAgoConverter formats it without a parameter.
            updateTimer.SetBinding(WelsaNia.Controls.SPMLabel.TextProperty, new Binding("LastModifiedDate", BindingMode.Default, new Converter.TimeAgoConverter()));
            // A dynamic resource, unlike a static value, follows later changes to the
            // "PlaceholderColor" entry in the resource dictionaries.
            updateTimer.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "PlaceholderColor");
            // End alignment on both axes pins the time to the bottom-right of its cell.
            updateTimer.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End");
            updateTimer.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End");
            updateTimer.SetBinding(Xamarin.Forms.Label.FontSizeProperty, new Binding("FontSize_Micro", BindingMode.Default, null, null, null, WelsaNia.Resources.Constants.Current));
            grid.Children.Add(updateTimer);
            // The grid is wrapped in a horizontal StackLayout set to fill and expand, which
            // becomes the cell's view.
            return new ViewCell
            {
                View = new StackLayout
                {
                    Spacing = 0.0D,
                    Orientation = StackOrientation.Horizontal,
                    Padding = 0.0D,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        grid
                    }
                }
            };
        });
    }
}
