/*
 * Builds in code a card for one responsible contact: an avatar with text and an image stacked on a
 * circle, then title, subtitle, email, phone, up to three links and a "responsible for" list of
 * subjects. CreateResponsibleView assembles the tree and binds each element to paths on whatever
 * BindingContext the view has. The tap handlers cast that same BindingContext to
 * Models.Responsible and act on it. CreateLinkLabel makes the underlined tappable labels.
 * LookupResource resolves the converters the bindings use.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using WelsaNia.Controls;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Services;
using System;
using Xamarin.Forms;

namespace WelsaNia.Views.Main.Contact
{
    public partial class ContactView : ContentView
    {
        private async void Link_Click(object sender, EventArgs e)
        {
            // Checks Link1, then Link2, then Link3, and opens the one whose URL matches the tapped
            // label, if it has display text and is clickable. If none qualifies, nothing happens.
            var tappedValue = (sender as BindableObject)?.GetValue(SPMLabel.ValueProperty);
            if (!string.IsNullOrEmpty((BindingContext as Models.Responsible).Link1.Display) && (BindingContext as Models.Responsible).Link1.IsClickable && object.Equals((BindingContext as Models.Responsible).Link1.Url, tappedValue))
                await Helpers.OpenUrl((BindingContext as Models.Responsible).Link1.Url);
            else if (!string.IsNullOrEmpty((BindingContext as Models.Responsible).Link2.Display) && (BindingContext as Models.Responsible).Link2.IsClickable && object.Equals((BindingContext as Models.Responsible).Link2.Url, tappedValue))
                await Helpers.OpenUrl((BindingContext as Models.Responsible).Link2.Url);
            else if (!string.IsNullOrEmpty((BindingContext as Models.Responsible).Link3.Display) && (BindingContext as Models.Responsible).Link3.IsClickable && object.Equals((BindingContext as Models.Responsible).Link3.Url, tappedValue))
                await Helpers.OpenUrl((BindingContext as Models.Responsible).Link3.Url);
        }

        private async void Mail_Click(object sender, EventArgs e)
        {
            // Subject and body are passed as null, so only the recipient, the bound Responsible's
            // Email, is filled in.
            await Xamarin.Essentials.Email.ComposeAsync(null, null, (BindingContext as Models.Responsible).Email);
        }

        private async void Phone_Click(object sender, EventArgs e)
        {
            // Hands the Phone string of the bound Responsible to the platform dialer.
            await Xamarin.Essentials.PhoneDialer.OpenAsync((BindingContext as Models.Responsible).Phone);
        }

        /// <summary>
        /// Every binding path here is relative to the inherited BindingContext, except the subjects
        /// section, which reads the ancestor ContactView's context, and the font sizes and header,
        /// which read fixed sources.
        /// </summary>
        private View CreateResponsibleView()
        {
            // Corner radius 35 is half of the 70 size, which turns the box into a circle.
            var avatarCircle = new BoxView
            {
                HeightRequest = 70,
                WidthRequest = 70,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 35
            };
            avatarCircle.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightColor");

            var avatarText = new SPMLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // The text comes from Title passed through the AvatarTextConverter resource.
            avatarText.SetBinding(SPMLabel.TextProperty, new Binding("Title", converter: (IValueConverter)LookupResource("AvatarTextConverter")));
            avatarText.SetValue(Label.FontSizeProperty, 35d);

            // The image is added after the circle and text, so it draws on top. InputTransparent
            // lets taps pass through to what lies beneath.
            var avatarImage = new SvgCachedImage
            {
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.Transparent
            };
            avatarImage.SetBinding(CachedImage.SourceProperty, new Binding("Image", converter: (IValueConverter)LookupResource("ImageWebResourceConverter")));
            // At 80 by 80 the image is larger than the 70-unit circle, so a loaded image covers it
            // fully.
            avatarImage.WidthRequest = 80;
            avatarImage.HeightRequest = 80;

            // None of the three children gets a row or column, so all share the single cell and
            // overlap in the order they are added.
            var avatar = new Grid { Padding = new Thickness(0) };
            avatar.Children.Add(avatarCircle);
            avatar.Children.Add(avatarText);
            avatar.Children.Add(avatarImage);

            var details = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 1
            };
            // Seven auto-sized rows: title, subtitle, email, phone and three link rows.
            for (int row = 0; row < 7; row++)
                details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var title = new SPMLabel();
            title.SetBinding(SPMLabel.TextProperty, "Title");
            // Binding the size to Constants.Current lets the text follow changes to
            // FontSize_Medium there, rather than fixing it once.
            title.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Medium", source: Constants.Current));
            details.Children.Add(title, 0, 0);

            var subtitle = new SPMLabel();
            subtitle.SetBinding(SPMLabel.TextProperty, "Subtitle");
            subtitle.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
            details.Children.Add(subtitle, 0, 1);

            var email = CreateLinkLabel("Email", Mail_Click);
            email.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
            details.Children.Add(email, 0, 2);

            var phone = CreateLinkLabel("Phone", Phone_Click);
            phone.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
            details.Children.Add(phone, 0, 3);

            // Link labels go in rows 3 + index. For example, index 2 shows Link2.Display in row 5,
            // and index 3 fills row 6, the last of the seven rows.
            for (int index = 1; index <= 3; index++)
            {
                var link = CreateLinkLabel($"Link{index}.Display", Link_Click);
                // Visibility binds to the whole LinkN object through IsNotNullBooleanConverter,
                // not to its Display text.
                link.SetBinding(VisualElement.IsVisibleProperty, new Binding($"Link{index}", converter: (IValueConverter)LookupResource("IsNotNullBooleanConverter")));
                // Stores the URL on the label so Link_Click can match the tapped label to its
                // link.
                link.SetBinding(SPMLabel.ValueProperty, $"Link{index}.Url");
                details.Children.Add(link, 0, 3 + index);
            }

            var card = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            card.Children.Add(avatar);
            card.Children.Add(details);

            var subjectsSection = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Visibility comes from PostBox.Contacts on the nearest ContactView ancestor's
            // BindingContext, passed through ListCountIsMore with parameter "1", not from this
            // card's Responsible.
            subjectsSection.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                "PostBox.Contacts",
                converter: (IValueConverter)LookupResource("ListCountIsMore"),
                converterParameter: "1",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ContactView))));

            var subjectsHeader = new SPMLabel();
            // The header binds to Locales on StringLocator.Current, and the converter parameter is
            // the text key. A change to Locales re-runs the converter and refreshes the text.
            subjectsHeader.SetBinding(SPMLabel.TextProperty, new Binding(
                "Locales",
                converter: (IValueConverter)LookupResource("LocalesConverter"),
                converterParameter: "Andere.MessageExchange.Zuständig_für",
                source: StringLocator.Current));
            subjectsHeader.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
            subjectsSection.Children.Add(subjectsHeader);

            var subjects = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 2
            };
            // Visibility and items both come from ResponsibleSubjects, and each item is rendered
            // by CreateResponsibleSubjectView.
            subjects.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResponsibleSubjects", converter: (IValueConverter)LookupResource("ListIsEmptyBooleanConverter")));
            subjects.SetBinding(BindableLayout.ItemsSourceProperty, "ResponsibleSubjects");
            BindableLayout.SetItemTemplate(subjects, new DataTemplate(CreateResponsibleSubjectView));
            subjectsSection.Children.Add(subjects);

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Spacing = 5
            };
            content.Children.Add(card);
            content.Children.Add(subjectsSection);

            // A zero-padding, zero-spacing wrapper around the content is what the method returns.
            var root = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0
            };
            root.Children.Add(content);
            return root;
        }

        /// <summary>
        /// Binds the text to textPath and styles it with the PrimaryColor resource and an
        /// underline. The tap handler receives this label as sender, which Link_Click relies on to
        /// read Value.
        /// </summary>
        private SPMLabel CreateLinkLabel(string textPath, EventHandler tapped)
        {
            var label = new SPMLabel();
            label.SetBinding(SPMLabel.TextProperty, textPath);
            label.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            label.SetValue(Label.TextDecorationsProperty, TextDecorations.Underline);
            var tap = new TapGestureRecognizer();
            // Subscribes the given handler, so the same label creation serves mail, phone and link
            // taps.
            tap.Tapped += tapped;
            label.GestureRecognizers.Add(tap);
            return label;
        }

        /// <summary>
        /// Looks in this view's own Resources first. If the key is not there, it falls back to the
        /// application-wide dictionary, so a local entry overrides a global one with the same key.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
