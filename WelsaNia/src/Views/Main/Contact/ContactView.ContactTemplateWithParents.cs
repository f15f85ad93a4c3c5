/*
 * Builds in code the visual tree for one contact entry: a circular avatar with initials under an
 * image, a grid of title, subtitle, tappable email, phone and up to three links, and a section
 * listing responsible subjects. LoadDataTemplate is the factory a DataTemplate calls for each
 * item, and the two label helpers build its tappable rows. FindResource resolves converters by
 * walking parentValues, the chain of enclosing elements, and then the application resources. The
 * nested subject template receives this chain extended with the elements built here, so its
 * lookups search the nearest ancestors first. root and parentValues must be set before
 * LoadDataTemplate runs.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using WelsaNia.Controls;
using WelsaNia.Locales;
using WelsaNia.Resources;
using System;
using Xamarin.Forms;

namespace WelsaNia.Views.Main.Contact
{
    public partial class ContactView : ContentView
    {
        private sealed partial class ContactTemplate
        {
            /// <summary>
            /// Runs once per generated item. Bindings without an explicit source read from that
            /// item's binding context; the font sizes and localized text read from shared objects
            /// instead.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var container = new StackLayout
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

                // A 70 by 70 box with a corner radius of half its side renders as a circle behind
                // the initials.
                var avatarBackground = new BoxView
                {
                    HeightRequest = 70,
                    WidthRequest = 70,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    CornerRadius = new CornerRadius(35)
                };
                // A dynamic resource, so the fill follows later changes to the LightColor entry.
                avatarBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightColor");
                avatar.Children.Add(avatarBackground);

                var avatarText = new SPMLabel
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 35
                };
                // The initials come from the item's Title passed through the converter. If the key
                // is not found, FindResource returns null and the binding shows the raw title.
                avatarText.SetBinding(SPMLabel.TextProperty, new Binding("Title", converter: (IValueConverter)FindResource("AvatarTextConverter")));
                avatar.Children.Add(avatarText);

                // Added after the text in the same grid cell, so the 80 by 80 image draws over the
                // circle and the initials. InputTransparent lets taps pass through it.
                var avatarImage = new SvgCachedImage
                {
                    InputTransparent = true,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFill,
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 80,
                    HeightRequest = 80
                };
                avatarImage.SetBinding(CachedImage.SourceProperty, new Binding("Image", converter: (IValueConverter)FindResource("ImageWebResourceConverter")));
                avatar.Children.Add(avatarImage);

                header.Children.Add(avatar);

                var details = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 1
                };
                // Seven auto-sized rows, one for each of the rows 0 to 6 used by the labels below.
                for (int row = 0; row < 7; row++)
                {
                    details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                var titleLabel = new SPMLabel();
                Grid.SetColumn(titleLabel, 0);
                Grid.SetRow(titleLabel, 0);
                titleLabel.SetBinding(SPMLabel.TextProperty, new Binding("Title"));
                // Font sizes bind to Constants.Current rather than to the item, so every entry
                // follows that shared object.
                titleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Medium", source: Constants.Current));
                details.Children.Add(titleLabel);

                var subtitleLabel = new SPMLabel();
                Grid.SetColumn(subtitleLabel, 0);
                Grid.SetRow(subtitleLabel, 1);
                subtitleLabel.SetBinding(SPMLabel.TextProperty, new Binding("Subtitle"));
                subtitleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
                details.Children.Add(subtitleLabel);

                // Rows 2 and 3. The handlers are methods on root, so taps from every item reach
                // the same ContactView.
                details.Children.Add(CreateActionLabel(2, "Email", root.Mail_Click));
                details.Children.Add(CreateActionLabel(3, "Phone", root.Phone_Click));

                // Rows 4 to 6. Each label is hidden while the item's matching link property is
                // null.
                details.Children.Add(CreateLinkLabel(4, "Link1"));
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
                // This binding reaches outside the item: it finds the nearest ContactView ancestor
                // and counts its BindingContext.PostBox.Contacts, passing "1" to the converter.
                // The section's visibility therefore depends on the whole view's contact list, not
                // on this entry.
                responsible.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                    "BindingContext.PostBox.Contacts",
                    converter: (IValueConverter)FindResource("ListCountIsMore"),
                    converterParameter: "1",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContactView))));

                var responsibleTitle = new SPMLabel();
                // The heading is localized. StringLocator.Current's Locales value goes through the
                // converter with the key as its parameter, so the text updates when that object
                // reports a change to Locales.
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
                // Visibility and items both come from ResponsibleSubjects; only visibility goes
                // through the converter.
                subjects.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResponsibleSubjects", converter: (IValueConverter)FindResource("ListIsEmptyBooleanConverter")));
                subjects.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ResponsibleSubjects"));

                // The child loader shares root. Its parent chain is innermost first: the template,
                // subjects, responsible, content and container, followed by this template's own
                // chain. It is assigned before SetItemTemplate, so the chain is ready if items are
                // generated as soon as the template is set.
                var subjectLoader = new ResponsibleSubjectTemplate { root = root };
                var subjectTemplate = new DataTemplate(subjectLoader.LoadDataTemplate);
                subjectLoader.parentValues = WithParents(subjectTemplate, subjects, responsible, content, container);
                BindableLayout.SetItemTemplate(subjects, subjectTemplate);

                responsible.Children.Add(subjects);
                content.Children.Add(responsible);
                container.Children.Add(content);

                return container;
            }

            /// <summary>
            /// Creates an underlined label in the primary color at the given row. Its text binds to
            /// path, and a new recognizer wires its tap to tapped.
            /// </summary>
            private SPMLabel CreateActionLabel(int row, string path, EventHandler tapped)
            {
                var label = new SPMLabel
                {
                    TextDecorations = TextDecorations.Underline
                };
                Grid.SetColumn(label, 0);
                Grid.SetRow(label, row);
                label.SetBinding(SPMLabel.TextProperty, new Binding(path));
                label.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
                label.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));

                var tap = new TapGestureRecognizer();
                tap.Tapped += tapped;
                label.GestureRecognizers.Add(tap);
                return label;
            }

            /// <summary>
            /// link names a property on the item. The label shows its Display member and stores its
            /// Url member in the label's Value property.
            /// </summary>
            private SPMLabel CreateLinkLabel(int row, string link)
            {
                var label = new SPMLabel
                {
                    TextDecorations = TextDecorations.Underline
                };
                Grid.SetColumn(label, 0);
                Grid.SetRow(label, row);
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(link, converter: (IValueConverter)FindResource("IsNotNullBooleanConverter")));
                label.SetBinding(SPMLabel.ValueProperty, new Binding(link + ".Url"));
                label.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
                label.SetBinding(SPMLabel.TextProperty, new Binding(link + ".Display"));

                var tap = new TapGestureRecognizer();
                tap.Tapped += root.Link_Click;
                label.GestureRecognizers.Add(tap);
                return label;
            }

            /// <summary>
            /// Prepends elements to parentValues. For example, 5 elements and a parent chain of 3
            /// give an array of 8: indices 0 to 4 hold the elements and 5 to 7 the old chain. The
            /// result keeps nearest-first order for FindResource.
            /// </summary>
            private object[] WithParents(params object[] elements)
            {
                var values = new object[elements.Length + parentValues.Length];
                Array.Copy(elements, values, elements.Length);
                Array.Copy(parentValues, 0, values, elements.Length, parentValues.Length);
                return values;
            }

            /// <summary>
            /// Searches the chain in order and returns the first VisualElement whose Resources
            /// contains key, so nearer ancestors shadow outer ones. Entries that are not visual
            /// elements, such as the DataTemplate, are skipped.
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

                var application = Application.Current;
                // The null-conditional covers the case where no Application is running.
                if (application?.Resources != null && application.Resources.TryGetValue(key, out var applicationValue))
                {
                    return applicationValue;
                }

                // Callers cast the result with (IValueConverter). A null result passes as "no
                // converter", while a found resource of another type throws InvalidCastException.
                return null;
            }
        }
    }
}
