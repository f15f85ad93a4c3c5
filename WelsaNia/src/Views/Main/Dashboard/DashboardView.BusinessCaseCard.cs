/*
 * Builds the visual for one business case card: a shadowed frame holding a transparent button
 * whose content is a row with an SVG icon and a title-over-description text stack. The icon, title
 * and description bind by path to Icon, Title and Description on whatever binding context the
 * returned frame gets. Font sizes bind to the shared constants object instead, and every card's
 * click goes to BusinessCase_Click.
 */
using FFImageLoading.Svg.Forms;
using WelsaNia.Locales;
using WelsaNia.ViewModels.Main.Dashboard;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfPopupLayout.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Dashboard
{
    public partial class DashboardView : ContentView
    {
        /// <summary>
        /// Each call returns a new, unshared tree, so no card shares controls or handler
        /// subscriptions with another.
        /// </summary>
        private object LoadDataTemplate()
        {
            object iconConverter;
            // The converter is looked up in this view's resources first, then application-wide; if
            // neither has it, iconConverter stays null, the cast yields null and Icon binds
            // unconverted.
            if (!Resources.TryGetValue("IconConverter", out iconConverter))
                Application.Current?.Resources.TryGetValue("IconConverter", out iconConverter);
            var image = new SvgCachedImage()
            {
                InputTransparent = true,
                BitmapOptimizations = true
            };
            image.SetBinding(SvgCachedImage.SourceProperty, "Icon", BindingMode.OneWay, iconConverter as IValueConverter);
            // The icon is fixed at 60 by 60 and centred in its slot.
            image.SetValue(SvgCachedImage.HeightRequestProperty, 60.0);
            image.SetValue(SvgCachedImage.WidthRequestProperty, 60.0);
            image.SetValue(SvgCachedImage.HorizontalOptionsProperty, LayoutOptions.Center);
            image.SetValue(SvgCachedImage.VerticalOptionsProperty, LayoutOptions.Center);
            var contentLayout = new StackLayout()
            {
                Padding = 10,
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };
            contentLayout.Children.Add(image);
            // FillAndExpand gives the text stack the row width left after the icon, the 10 spacing
            // and the 10 padding on each side.
            var textLayout = new StackLayout()
            {
                Padding = 0,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The title sits at the bottom of its space and the description at the top of its own,
            // so the two texts meet around the card's vertical middle.
            var titleLabel = new Controls.SPMLabel()
            {
                InputTransparent = true,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.End
            };
            titleLabel.SetBinding(Controls.SPMLabel.TextProperty, "Title");
            titleLabel.SetValue(Controls.SPMLabel.IsTitleProperty, true);
            titleLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
            // An explicit source makes the font size follow Constants.Current rather than the
            // card's item.
            titleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Large", source: WelsaNia.Resources.Constants.Current));
            titleLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
            var descriptionLabel = new Controls.SPMLabel()
            {
                InputTransparent = true,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            descriptionLabel.SetBinding(Controls.SPMLabel.TextProperty, "Description");
            descriptionLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Small", source: WelsaNia.Resources.Constants.Current));
            descriptionLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
            textLayout.Children.Add(titleLabel);
            textLayout.Children.Add(descriptionLabel);
            contentLayout.Children.Add(textLayout);
            // With the image and labels set InputTransparent, taps anywhere on the row reach this
            // button.
            var button = new Controls.SPButton()
            {
                Content = contentLayout,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ContentPadding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            button.Clicked += BusinessCase_Click;
            // Zero padding lets the button fill the frame, whose shadow and corner radius give the
            // card its border.
            var frame = new Frame()
            {
                Content = button,
                Padding = 0,
                HasShadow = true,
                CornerRadius = 3
            };
            return frame;
        }
    }
}
