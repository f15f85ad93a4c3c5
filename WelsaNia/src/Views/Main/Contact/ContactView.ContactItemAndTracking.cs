/*
 * Builds the visual template for one contact entry in code and handles taps on its email, phone
 * and link labels. CreateContactItem places an avatar beside a seven-row detail grid, with a
 * "responsible for" section below them. Nearly every value comes from bindings against the item's
 * binding context, and converters are looked up by key through FindResource. Each tappable label
 * holds its target in Value. Its handler opens a tel:, mailto: or plain URI, then, when the bound
 * record has a non-empty Key1, fetches record information and passes it to an async reporting
 * call. The constructor and every handler catch any exception, log it and show a generic message
 * instead of letting it escape the UI event.
 */
using System;
using WelsaNia.Localization;
using WelsaNia.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using WelsaNia.Services.Extraction.Contracts;
using WelsaNia.Services.Navigation.Contracts.Stacked;
using WelsaNia.ViewModels.Main.Contact;
using WelsaNia.ViewModels.Main.MessageExchange;
using WelsaNia.Logging;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Services.Messages;
using WelsaNia.Extensions;
using WelsaNia.Views.Main.MessageExchange;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Contact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {
        public ContactView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                App.GetService<ILogService>().Error(e);
                // The message service is fetched with ?., so if it resolves to null only the log
                // entry is written; the view is still constructed even when InitializeComponent
                // failed.
                App.GetService<IMessageService>()?.Show("Unexpected runtime error", MessageSource.ContactView);
            }
        }

        private View CreateContactItem()
        {
            // A 70x70 box with corner radius 35, half its side, draws as a circle behind the
            // initials and the image.
            var avatarBackground = new BoxView
            {
                HeightRequest = 70,
                WidthRequest = 70,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = new CornerRadius(35)
            };
            avatarBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightColor");

            var avatarText = new SPMLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 35
            };
            // Initials come from Title passed through the AvatarTextConverter resource; they stay
            // visible wherever the image on top does not cover them.
            avatarText.SetBinding(SPMLabel.TextProperty,
                new Binding("Title", converter: (IValueConverter) FindResource("AvatarTextConverter")));

            // InputTransparent lets taps pass through the image; at 80x80 it is larger than the
            // 70x70 circle beneath it.
            var avatarImage = new SvgCachedImage
            {
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.Transparent,
                WidthRequest = 80,
                HeightRequest = 80
            };
            avatarImage.SetBinding(CachedImage.SourceProperty,
                new Binding("Image", converter: (IValueConverter) FindResource("ImageWebResourceConverter")));

            // The three children are added with no row or column, so they share one cell, and add
            // order sets their stacking: circle at the bottom, image on top.
            var avatar = new Grid {Padding = 0};
            avatar.Children.Add(avatarBackground);
            avatar.Children.Add(avatarText);
            avatar.Children.Add(avatarImage);

            var details = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 1
            };
            // Seven auto-height rows hold title, subtitle, email, phone and three link slots.
            for (var row = 0; row < 7; row++)
                details.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

            var title = new SPMLabel();
            title.SetBinding(SPMLabel.TextProperty, "Title");
            title.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Medium", source: Constants.Current));
            details.Children.Add(title, 0, 0);

            var subtitle = new SPMLabel();
            subtitle.SetBinding(SPMLabel.TextProperty, "Subtitle");
            subtitle.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
            details.Children.Add(subtitle, 0, 1);

            var email = CreateTappableLabel(Mail_Click);
            email.SetBinding(SPMLabel.ValueProperty, "Email");
            email.SetBinding(SPMLabel.TextProperty, "Email");
            email.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
            details.Children.Add(email, 0, 2);

            var phone = CreateTappableLabel(Phone_Click);
            phone.SetBinding(SPMLabel.ValueProperty, "Phone");
            phone.SetBinding(SPMLabel.TextProperty, "Phone");
            phone.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
            details.Children.Add(phone, 0, 3);

            // Link slots go to row 3 + index. For example, index 2 lands in row 5, bound to
            // Link2.Url as Value and Link2.Display as text. Visibility is bound to Link2 itself
            // through IsNotNullBooleanConverter.
            for (var index = 1; index <= 3; index++)
            {
                var link = CreateTappableLabel(Link_Click);
                link.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding($"Link{index}",
                        converter: (IValueConverter) FindResource("IsNotNullBooleanConverter")));
                link.SetBinding(SPMLabel.ValueProperty, $"Link{index}.Url");
                link.SetBinding(SPMLabel.TextProperty, $"Link{index}.Display");
                details.Children.Add(link, 0, 3 + index);
            }

            var header = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            header.Children.Add(avatar);
            header.Children.Add(details);

            var responsibleCaption = new SPMLabel();
            // This caption binds to StringLocator.Current, not to the contact. The converter
            // parameter is the localization key the LocalesConverter receives.
            responsibleCaption.SetBinding(SPMLabel.TextProperty,
                new Binding("Locales", converter: (IValueConverter) FindResource("LocalesConverter"),
                    converterParameter: "Andere.MessageExchange.Zuständig_für", source: StringLocator.Current));
            responsibleCaption.SetBinding(Label.FontSizeProperty,
                new Binding("FontSize_Micro", source: Constants.Current));

            var responsibleSubjects = new StackLayout {Padding = 0, Spacing = 2};
            // Visibility is driven by the ResponsibleSubjects list through
            // ListIsEmptyBooleanConverter. BindableLayout builds one child per list entry with
            // CreateResponsibleSubjectItem.
            responsibleSubjects.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ResponsibleSubjects",
                    converter: (IValueConverter) FindResource("ListIsEmptyBooleanConverter")));
            responsibleSubjects.SetBinding(BindableLayout.ItemsSourceProperty, "ResponsibleSubjects");
            BindableLayout.SetItemTemplate(responsibleSubjects, new DataTemplate(CreateResponsibleSubjectItem));

            var responsible = new StackLayout
            {
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The whole section looks past the item to the nearest ancestor ContactView and binds
            // to BindingContext.PostBox.Contacts through ListCountIsMore with parameter "1".
            // Visibility therefore depends on the post box's contact list, and the item must sit
            // inside a ContactView for the ancestor lookup to resolve.
            responsible.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.PostBox.Contacts",
                    converter: (IValueConverter) FindResource("ListCountIsMore"), converterParameter: "1",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContactView))));
            responsible.Children.Add(responsibleCaption);
            responsible.Children.Add(responsibleSubjects);

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Spacing = 5
            };
            content.Children.Add(header);
            content.Children.Add(responsible);

            var item = new StackLayout {Padding = 0, Spacing = 0};
            item.Children.Add(content);
            return item;
        }

        /// <summary>
        /// Shared by email, phone and link labels. PrimaryColor is a dynamic resource, so theme
        /// changes recolor the label. Each label gets its own recognizer, and Tapped passes the
        /// tapped view as sender, which the handlers cast back to SPMLabel.
        /// </summary>
        private SPMLabel CreateTappableLabel(EventHandler tapped)
        {
            var label = new SPMLabel {TextDecorations = TextDecorations.Underline};
            label.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            label.GestureRecognizers.Add(tap);
            return label;
        }

        /// <summary>
        /// The view's own Resources are checked before the application's. A key missing from both
        /// makes the ResourceDictionary indexer throw KeyNotFoundException, which aborts
        /// CreateContactItem.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The birthday view receives CurrentContact from the ContactViewModel binding context and
        /// is pushed on the stacked frame navigation service.
        /// </summary>
        private void OpenBirthdayGreetings(object sender, EventArgs e)
        {
            try
            {
                ((FrameNavigationStackedService) App.GetService<FrameNavigationStackedService>()).Push(
                    new BirthdayGreetingsView()
                        {BindingContext = ((ContactViewModel) BindingContext).CurrentContact});
            }
            catch (Exception exception)
            {
                App.GetService<ILogService>().Error(exception);
                App.GetService<IMessageService>()?.Show("Unexpected runtime error", MessageSource.ContactView);
            }
        }

        private async void Phone_Click(object sender, EventArgs e)
        {
            try
            {
                // A label with a null Value does nothing: no dialer and no reporting call.
                if (((SPMLabel) sender).Value != null)
                {
                    // Formatting characters are stripped while "+" is kept. For example, "(030)
                    // 123-45.67" becomes "tel:0301234567".
                    Device.OpenUri(
                        new Uri(
                            "tel:" + ((SPMLabel) sender).Value.ToString().Replace("(", "").Replace(")", "")
                                .Replace("-", "").Replace("/", "").Replace(" ", "").Replace(",", "")
                                .Replace(".", "")));

                    // Reporting runs only after the dialer has been asked to open, so a failure
                    // here is logged while the call is already underway.
                    var biRecord = (BIRecord) BindingContext;

                    if (!string.IsNullOrEmpty(biRecord.Key1))
                        await bi_SendPhoneDataAsync(await GetBiRecordInformationAsync(biRecord.Key1));
                }
            }
            catch (Exception exception)
            {
                App.GetService<ILogService>().Error(exception);
                App.GetService<IMessageService>()?.Show("Unexpected runtime error", MessageSource.ContactView);
            }
        }

        private async void Mail_Click(object sender, EventArgs e)
        {
            try
            {
                if (((SPMLabel) sender).Value != null)
                {
                    // Unlike the phone number, the address is appended to mailto: unchanged.
                    Device.OpenUri(new Uri("mailto:" + ((SPMLabel) sender).Value));

                    var biRecord = (BIRecord) BindingContext;

                    if (!string.IsNullOrEmpty(biRecord.Key1))
                        await bi_SendEMailDataAsync(await GetBiRecordInformationAsync(biRecord.Key1));
                }
            }
            catch (Exception exception)
            {
                App.GetService<ILogService>().Error(exception);
                App.GetService<IMessageService>()?.Show("Unexpected runtime error", MessageSource.ContactView);
            }
        }

        private async void Link_Click(object sender, EventArgs e)
        {
            try
            {
                if (((SPMLabel) sender).Value != null)
                {
                    // Opening is marshalled to the main thread and awaited before reporting
                    // starts. A Value that is not a valid absolute URI throws in the Uri
                    // constructor and ends in the catch below.
                    await Device.InvokeOnMainThreadAsync(() => Device.OpenUri(new Uri(((SPMLabel) sender).Value)));

                    var biRecord = (BIRecord) BindingContext;

                    if (!string.IsNullOrEmpty(biRecord.Key1))
                        await bi_SendContactListClicked(await GetBiRecordInformationAsync(biRecord.Key1), sender);
                }
            }
            catch (Exception exception)
            {
                App.GetService<ILogService>().Error(exception);
                App.GetService<IMessageService>()?.Show("Unexpected runtime error", MessageSource.ContactView);
            }
        }
    }
}
