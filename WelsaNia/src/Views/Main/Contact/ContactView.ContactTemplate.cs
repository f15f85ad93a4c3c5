/*
 * Builds the visual tree for one contact entry in code. The entry has a round avatar with an
 * initials label and an image stacked in one grid cell, and a seven-row grid with name, subtitle,
 * tappable email and phone, and up to three links. Below that sits a section listing responsible
 * subjects. LoadDataTemplate assembles and returns the tree, helper methods create bound labels
 * and attach tap handlers taken from root, and FindResource resolves converters by searching
 * parentValues in order before application resources. The subject list gets a nested loader whose
 * parent chain puts the elements built here ahead of this template's own parents.
 */
namespace WelsaNia.Views.Main.Contact
{
    using System;
    using System.Collections.Generic;
    using FFImageLoading.Forms;
    using FFImageLoading.Svg.Forms;
    using WelsaNia.Controls;
    using WelsaNia.Locales;
    using WelsaNia.Resources;
    using Xamarin.Forms;

	public partial class ContactView : ContentView
	{

        private sealed partial class ContactTemplate
        {
            /// <summary>
            /// Returns the outer StackLayout. Bindings created without an explicit source resolve
            /// against the item's BindingContext, so paths such as Title, Email and Link1 are read
            /// from each contact item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(0),
                    Spacing = 0
                };

                var content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    Spacing = 5
                };

                var header = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5
                };

                var avatar = new Grid
                {
                    Padding = new Thickness(0)
                };

                // Corner radius 35 is half of the 70 size, so the box renders as a circle. The
                // initials and the 80x80 image are added to the same grid cell afterwards and draw
                // on top of it in that order.
                var avatarBackground = new BoxView
                {
                    HeightRequest = 70,
                    WidthRequest = 70,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    CornerRadius = new CornerRadius(35)
                };
                avatarBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightColor");
                avatar.Children.Add(avatarBackground);

                // Label with initials
                var initials = new SPMLabel
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 35
                };
                // The initials come from the Title value passed through AvatarTextConverter.
                // FindResource throws if the key is absent, which aborts building the whole
                // template.
                initials.SetBinding(SPMLabel.TextProperty, new Binding("Title", converter: (IValueConverter)FindResource("AvatarTextConverter")));
                avatar.Children.Add(initials);

                // Image
                var image = new SvgCachedImage
                {
                    InputTransparent = true,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFill,
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 80,
                    HeightRequest = 80
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding("Image", converter: (IValueConverter)FindResource("ImageWebResourceConverter")));
                avatar.Children.Add(image);

                header.Children.Add(avatar);

                var details = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 2
                };
                // One auto-height row per detail label; the row indices 0 to 6 used below must
                // stay within this count.
                for (int row = 0; row < 7; row++)
                {
                    details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                // Name
                details.Children.Add(CreateDetailLabel(0, "Title", "FontSize_Medium"));
                // The name and subtitle labels are plain text; only email, phone and links receive
                // tap handling.
                details.Children.Add(CreateDetailLabel(1, "Subtitle", "FontSize_Normal"));

                // Email
                var email = CreateDetailLabel(2, "Email", "FontSize_Normal");
                // Taps on the email label are forwarded to root.Mail_Click, so root must be set
                // before this method runs.
                MakeTappable(email, root.Mail_Click);
                details.Children.Add(email);

                // Phone
                var phone = CreateDetailLabel(3, "Phone", "FontSize_Normal");
                MakeTappable(phone, root.Phone_Click);
                details.Children.Add(phone);

                // Links
                details.Children.Add(CreateLinkLabel(4, "Link1"));
                // Each link label hides itself when its link object is null, so absent links leave
                // their auto-height rows empty.
                details.Children.Add(CreateLinkLabel(5, "Link2"));
                details.Children.Add(CreateLinkLabel(6, "Link3"));

                header.Children.Add(details);
                content.Children.Add(header);

                var responsible = new StackLayout
                {
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Visibility comes from the enclosing ContactView, found by walking up ancestors,
                // instead of from the contact item. Its PostBox.Contacts list goes through
                // ListCountIsMore with "1" as the parameter.
                responsible.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                    "BindingContext.PostBox.Contacts",
                    converter: (IValueConverter)FindResource("ListCountIsMore"),
                    converterParameter: "1",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContactView))));

                var responsibleTitle = new SPMLabel();
                // The text is bound to the Locales property of StringLocator.Current and converted
                // with the given key, so a change to Locales re-evaluates the title text.
                responsibleTitle.SetBinding(SPMLabel.TextProperty, new Binding(
                    "Locales",
                    converter: (IValueConverter)FindResource("LocalesConverter"),
                    converterParameter: "Andere.MessageExchange.Zuständig_für",
                    source: StringLocator.Current));
                responsibleTitle.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
                responsible.Children.Add(responsibleTitle);

                var subjects = new StackLayout
                {
                    Padding = new Thickness(0),
                    Spacing = 2
                };
                // ResponsibleSubjects drives both whether the list is shown and the items it
                // repeats.
                subjects.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResponsibleSubjects", converter: (IValueConverter)FindResource("ListIsEmptyBooleanConverter")));
                subjects.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ResponsibleSubjects"));

                var itemLoader = new ll();
                var subjectTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
                // The new chain puts the elements built here first, from innermost to outermost,
                // followed by this template's own parents. Example: with three entries in
                // parentValues the array has length 8, slots 0 to 4 hold the new objects and slots
                // 5 to 7 hold the copied ones.
                var itemParents = new object[parentValues.Length + 5];
                Array.Copy(parentValues, 0, itemParents, 5, parentValues.Length);
                itemParents[0] = subjectTemplate;
                itemParents[1] = subjects;
                itemParents[2] = responsible;
                itemParents[3] = content;
                itemParents[4] = layout;
                itemLoader.parentValues = itemParents;
                itemLoader.root = root;
                // The template is attached only after the loader has its parentValues and root, so
                // both are in place when BindableLayout creates items.
                BindableLayout.SetItemTemplate(subjects, subjectTemplate);

                responsible.Children.Add(subjects);
                content.Children.Add(responsible);
                layout.Children.Add(content);
                return layout;
            }

            /// <summary>
            /// Font size is bound by name to Constants.Current rather than fixed, so the label
            /// follows whatever value that object exposes at the given path.
            /// </summary>
            private static SPMLabel CreateDetailLabel(int row, string textPath, string fontSizePath)
            {
                var label = new SPMLabel();
                Grid.SetColumn(label, 0);
                Grid.SetRow(label, row);
                label.SetBinding(SPMLabel.TextProperty, new Binding(textPath));
                label.SetBinding(Label.FontSizeProperty, new Binding(fontSizePath, source: Constants.Current));
                return label;
            }

            /// <summary>
            /// Url feeds the label's Value and Display feeds its Text; both are read from the same
            /// link object that controls visibility.
            /// </summary>
            private SPMLabel CreateLinkLabel(int row, string linkPath)
            {
                var label = new SPMLabel();
                Grid.SetColumn(label, 0);
                Grid.SetRow(label, row);
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(linkPath, converter: (IValueConverter)FindResource("IsNotNullBooleanConverter")));
                label.SetBinding(SPMLabel.ValueProperty, new Binding(linkPath + ".Url"));
                label.SetBinding(SPMLabel.TextProperty, new Binding(linkPath + ".Display"));
                MakeTappable(label, root.Link_Click);
                return label;
            }

            /// <summary>
            /// The text color is a dynamic resource, so a later change to PrimaryColor in resources
            /// restyles the label. Each call adds a new recognizer, so calling this twice on one
            /// label would fire the handler twice per tap.
            /// </summary>
            private static void MakeTappable(SPMLabel label, EventHandler tapped)
            {
                label.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
                label.TextDecorations = TextDecorations.Underline;
                var tap = new TapGestureRecognizer();
                tap.Tapped += tapped;
                label.GestureRecognizers.Add(tap);
            }

            /// <summary>
            /// The first match wins, so a key defined on an earlier parent shadows the same key
            /// further out or at application level. Entries that are not VisualElements, or that
            /// have no Resources, are skipped.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }

                // Application resources are the last fallback; if Application.Current is null this
                // check fails and the method throws.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                {
                    return applicationValue;
                }

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
	}
}
