/*
 * Builds the business-case page's view tree in code: a header with a back button and employment
 * details, then a scroll view with pending activities, status, the case's info form and its steps.
 * The steps list and busy spinner swap visibility through the page's IsStepsBusy.
 */
using FFImageLoading.Svg.Forms;
using SPMobile.ApplicationLogic;
using WelsaNia.Controls;
using SPMobile.Core;
using SPMobile.Core.Localization;
using SPMobile.Core.ServiceClient;
using WelsaNia.Locales;
using SPMobile.ViewModels.Shared;
using SPMobileCore.ServiceClient.DataTransferObjects.BusinessCase;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessCasePage : BaseContentPage
    {
        private void InitializeComponent()
        {
            var constants = WelsaNia.Resources.Constants.Current;

            var rootLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0
            };

            // Header
            var headerGrid = new Grid
            {
                Padding = new Thickness(10, 10, 10, 0),
                RowSpacing = 0
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var backButton = new SPButton();
            Grid.SetColumn(backButton, 0);
            Grid.SetRow(backButton, 0);
            backButton.SetValue(SPButton.ContentPaddingProperty, new Thickness(0, 10));
            backButton.SetBinding(SPButton.TextProperty, new Binding("Locales",
                converter: FindStaticResource<IValueConverter>("LocalesConverter"),
                converterParameter: "Andere.BusinessCase.Zurück",
                source: StringLocator.Current));
            backButton.SetValue(SPButton.IconProperty, WelsaNia.Fonts.IconFontCode.Back);
            backButton.SetDynamicResource(SPButton.IconColorProperty, "TextColorDark");
            backButton.SetDynamicResource(SPButton.TextColorProperty, "TextColorDark");
            backButton.SetValue(SPButton.TextBeginProperty, false);
            backButton.Clicked += Cancel_Click;
            backButton.SetValue(SPButton.ColorProperty, Color.Transparent);
            headerGrid.Children.Add(backButton);

            var employmentIcon = new SvgCachedImage
            {
                InputTransparent = true,
                BitmapOptimizations = true,
                HeightRequest = 45,
                WidthRequest = 45,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(employmentIcon, 2);
            Grid.SetRow(employmentIcon, 0);
            employmentIcon.SetBinding(SvgCachedImage.SourceProperty, new Binding("OverviewModel.Anstellung.Icon",
                BindingMode.OneWay,
                FindStaticResource<IValueConverter>("IconConverter")));
            headerGrid.Children.Add(employmentIcon);

            var employmentTitleLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(employmentTitleLayout, 3);
            Grid.SetRow(employmentTitleLayout, 0);

            var employmentTitleLabel = new SPMLabel
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            employmentTitleLabel.SetBinding(SPMLabel.TextProperty, "OverviewModel.Anstellung.Titel");
            employmentTitleLabel.SetValue(SPMLabel.IsTitleProperty, true);
            employmentTitleLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            employmentTitleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: constants));
            employmentTitleLayout.Children.Add(employmentTitleLabel);

            var employmentSubtitleLabel = new SPMLabel
            {
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            employmentSubtitleLabel.SetBinding(SPMLabel.TextProperty, "OverviewModel.Anstellung.Subtitel");
            employmentSubtitleLabel.SetValue(SPMLabel.IsTitleProperty, true);
            employmentSubtitleLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            employmentSubtitleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Small", source: constants));
            employmentTitleLayout.Children.Add(employmentSubtitleLabel);

            headerGrid.Children.Add(employmentTitleLayout);

            var headerSeparator = new Xamarin.Forms.Shapes.Line
            {
                HeightRequest = 0.75,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(headerSeparator, 0);
            Grid.SetColumnSpan(headerSeparator, 5);
            Grid.SetRow(headerSeparator, 1);
            headerSeparator.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkColor");
            headerGrid.Children.Add(headerSeparator);

            rootLayout.Children.Add(headerGrid);

            // Scrollable content
            BusinessCaseScrollView = new SPScrollView
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical
            };
            Grid.SetColumn(BusinessCaseScrollView, 0);
            Grid.SetRow(BusinessCaseScrollView, 0);

            var contentLayout = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Pending changes
            var openActivitiesContent = new SPContent();
            openActivitiesContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("OpenActivites",
                converter: FindStaticResource<IValueConverter>("ListIsEmptyBooleanConverter")));
            openActivitiesContent.SetBinding(SPContent.HeaderTextProperty, new Binding("Locales",
                converter: FindStaticResource<IValueConverter>("LocalesConverter"),
                converterParameter: "Andere.BusinessCase.Pendente_Mutationen",
                source: StringLocator.Current));
            openActivitiesContent.SetValue(SPContent.ExpandableProperty, true);
            openActivitiesContent.SetValue(SPContent.ExpandedProperty, false);
            openActivitiesContent.SetBinding(SPContent.HeaderTextSizeProperty, new Binding("FontSize_Normal", source: constants));
            openActivitiesContent.SetValue(SPContent.HeaderContentPaddingProperty, new Thickness(10));
            openActivitiesContent.SetValue(SPContent.HeaderFontAttributesProperty, FontAttributes.Bold);
            openActivitiesContent.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightColor");
            openActivitiesContent.SetBinding(SPContent.HeaderSeparatorIsVisibleProperty, new Binding("Expanded", source: RelativeBindingSource.Self));
            openActivitiesContent.SetDynamicResource(SPContent.HeaderSeparatorColorProperty, "LightSeparatorColor");

            var openActivitiesLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            openActivitiesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "OpenActivites");
            BindableLayout.SetItemTemplate(openActivitiesLayout, new DataTemplate(LoadOpenActivityTemplate));
            openActivitiesContent.SetValue(SPContent.ContentProperty, openActivitiesLayout);
            contentLayout.Children.Add(openActivitiesContent);

            // Status
            var statusLayout = new StackLayout
            {
                Spacing = 10,
                Padding = new Thickness(10)
            };
            statusLayout.SetBinding(VisualElement.BackgroundColorProperty, "StatusColor");
            statusLayout.SetBinding(VisualElement.IsVisibleProperty, "StatusVisible");

            var statusTextLabel = new SPMLabel();
            statusTextLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("StatusText",
                converter: FindStaticResource<IValueConverter>("StringIsNullBooleanConverter")));
            statusTextLabel.SetBinding(SPMLabel.TextProperty, "StatusText");
            statusTextLabel.SetDynamicResource(Label.TextColorProperty, "TextColorLight");
            statusTextLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: constants));
            statusLayout.Children.Add(statusTextLabel);

            var processCommentLabel = new SPMLabel();
            processCommentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BusinessCaseEditor.ProcessComment",
                converter: FindStaticResource<IValueConverter>("StringIsNullBooleanConverter")));
            processCommentLabel.SetBinding(SPMLabel.TextProperty, "BusinessCaseEditor.ProcessComment");
            processCommentLabel.SetDynamicResource(Label.TextColorProperty, "TextColorLight");
            processCommentLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: constants));
            statusLayout.Children.Add(processCommentLabel);

            contentLayout.Children.Add(statusLayout);

            // Business case
            var businessCaseLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            businessCaseLayout.SetBinding(VisualElement.IsVisibleProperty, "IsBusinessCaseLoaded");

            var businessCaseHeaderGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                RowSpacing = 0
            };
            businessCaseHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            businessCaseHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var businessCaseTitleLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 4,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(businessCaseTitleLayout, 0);
            Grid.SetRow(businessCaseTitleLayout, 0);

            var businessCaseTitleLabel = new SPMLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(businessCaseTitleLabel, 0);
            Grid.SetRow(businessCaseTitleLabel, 0);
            businessCaseTitleLabel.SetBinding(SPMLabel.TextProperty, "BusinessCaseEditor.Title");
            businessCaseTitleLabel.SetValue(SPMLabel.IsTitleProperty, true);
            businessCaseTitleLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            businessCaseTitleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_XL", source: constants));
            businessCaseTitleLayout.Children.Add(businessCaseTitleLabel);
            businessCaseHeaderGrid.Children.Add(businessCaseTitleLayout);

            var businessCaseIcon = new SvgCachedImage
            {
                InputTransparent = true,
                BitmapOptimizations = true,
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(businessCaseIcon, 1);
            Grid.SetRow(businessCaseIcon, 0);
            businessCaseIcon.SetBinding(SvgCachedImage.SourceProperty, new Binding("BusinessCaseEditor.Icon",
                BindingMode.OneWay,
                FindStaticResource<IValueConverter>("IconConverter")));
            businessCaseHeaderGrid.Children.Add(businessCaseIcon);

            businessCaseLayout.Children.Add(businessCaseHeaderGrid);

            var businessCaseSeparator = new Xamarin.Forms.Shapes.Line
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(businessCaseSeparator, 0);
            Grid.SetColumnSpan(businessCaseSeparator, 2);
            Grid.SetRow(businessCaseSeparator, 1);
            businessCaseSeparator.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkColor");
            businessCaseLayout.Children.Add(businessCaseSeparator);

            var infoFormLayout = new StackLayout
            {
                Padding = new Thickness(0, 5)
            };
            Grid.SetColumn(infoFormLayout, 0);
            Grid.SetColumnSpan(infoFormLayout, 2);
            Grid.SetRow(infoFormLayout, 2);

            var infoForm = new SPDisplayForm();
            infoForm.SetValue(Layout.PaddingProperty, new Thickness(0));
            infoForm.SetBinding(SPDisplayForm.DataFormProperty, "BusinessCaseEditor.InfoForm");
            infoFormLayout.Children.Add(infoForm);
            businessCaseLayout.Children.Add(infoFormLayout);

            // Steps
            StackLayoutBusinessCaseSteps = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            StackLayoutBusinessCaseSteps.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsStepsBusy",
                converter: FindStaticResource<IValueConverter>("InverseBooleanConverter"),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(BusinessCasePage))));
            Grid.SetColumn(StackLayoutBusinessCaseSteps, 0);
            Grid.SetColumnSpan(StackLayoutBusinessCaseSteps, 2);
            Grid.SetRow(StackLayoutBusinessCaseSteps, 3);
            StackLayoutBusinessCaseSteps.SetBinding(BindableLayout.ItemsSourceProperty, "BusinessCaseSteps");

            var stepsPaddingTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("BusinessCaseEditor.InfoForm",
                    converter: FindStaticResource<IValueConverter>("IsNullBooleanConverter")),
                Value = "True"
            };
            stepsPaddingTrigger.Setters.Add(new Setter
            {
                Property = Layout.PaddingProperty,
                Value = new Thickness(0, 15, 0, 0)
            });
            StackLayoutBusinessCaseSteps.Triggers.Add(stepsPaddingTrigger);

            BindableLayout.SetItemTemplate(StackLayoutBusinessCaseSteps, new DataTemplate(LoadBusinessCaseStepTemplate));
            businessCaseLayout.Children.Add(StackLayoutBusinessCaseSteps);

            contentLayout.Children.Add(businessCaseLayout);

            // Busy indicator
            var stepsBusyIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                WidthRequest = 40
            };
            stepsBusyIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "PrimaryColor");
            stepsBusyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsStepsBusy",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(BusinessCasePage))));
            stepsBusyIndicator.IsRunning = true;
            stepsBusyIndicator.IsEnabled = true;
            contentLayout.Children.Add(stepsBusyIndicator);

            BusinessCaseScrollView.Content = contentLayout;
            rootLayout.Children.Add(BusinessCaseScrollView);

            SetValue(BaseContentPage.SPContentProperty, rootLayout);
        }

        private T FindStaticResource<T>(string key)
        {
            // A page-level resource overrides an application-wide one with the same key; the cast
            // throws if the stored value is not a T.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }

            return (T)Application.Current.Resources[key];
        }
    }
}
