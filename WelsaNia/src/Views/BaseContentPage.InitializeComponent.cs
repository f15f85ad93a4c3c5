/*
 * Builds the page's view tree in code: a popup layout wraps a four-row grid with navigation bar,
 * content, loading overlay, progress bar and footer, most bound to this page's own properties
 * through ancestor bindings.
 */
namespace WelsaNia.Views
{
    using System;
    using FFImageLoading.Forms;
    using FFImageLoading.Svg.Forms;
    using WelsaNia.Controls;
    using WelsaNia.Converter;
    using WelsaNia.Fonts;
    using WelsaNia.Resources;
    using Syncfusion.XForms.PopupLayout;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;
    using static Syncfusion.XForms.PopupLayout.SfPopupLayout;
    using Application = Xamarin.Forms.Application;
    using View = Xamarin.Forms.View;

    /// <summary>
    /// The base contentpage class
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ContentPage" />
    public partial class BaseContentPage : ContentPage
    {
        /// <summary>
        /// The page's root (Tools.Popup shows its popups on it) and the view that holds SPContent;
        /// both are created and named in InitializeComponent.
        /// </summary>
        private SfPopupLayout PopupLayout;
        private ContentView SPContentView;

        /// <summary>
        /// The content view and loading overlay both span rows one and two, and
        /// DefaultPageActivityIndicatorIsRunning shows the overlay while its inverted value hides
        /// the content.
        /// </summary>
        private void InitializeComponent()
        {
            Binding PageBinding(string path, IValueConverter converter = null) =>
                new Binding(path, converter: converter, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(BaseContentPage)));

            this.PopupLayout = new SfPopupLayout { StyleId = "PopupLayout" };
            this.SPContentView = new ContentView { StyleId = "SPContentView" };

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("PopupLayout", this.PopupLayout);
            nameScope.RegisterName("SPContentView", this.SPContentView);

            this.Resources = new ResourceDictionary
            {
                { "DashboardFormConverter", new DashboardFormConverter() },
                { "ActivityStyleConverter", new ActivityStyleConverter() },
                { "LocalesConverter", new LocalesConverter() },
                { "IconConverter", new IconConverter() },
                { "FileIconConverter", new FileIconConverter() },
                { "InverseBooleanConverter", new InverseBooleanConverter() },
                { "StringIsNullBooleanConverter", new StringIsNullBooleanConverter() },
                { "TimeAgoConverter", new TimeAgoConverter() },
                { "ListIsEmptyBooleanConverter", new ListIsEmptyBooleanConverter() },
                { "ListIsNotEmptyBooleanConverter", new ListIsNotEmptyBooleanConverter() },
                { "ListCountIsMore", new ListCountIsMore() },
                { "ListCountIsLess", new ListCountIsLess() },
                { "IsNullBooleanConverter", new IsNullBooleanConverter() },
                { "IsNotNullBooleanConverter", new IsNotNullBooleanConverter() },
                { "DateDisplayConverter", new DateDisplayConverter() },
                { "TimeDisplayConverter", new TimeDisplayConverter() },
                { "BoolToBoldAttributeConverter", new BoolToBoldAttributeConverter() },
                { "AllTrueConverter", new AllTrueConverter() },
                { "AnyTrueConverter", new AnyTrueConverter() },
                { "AnyFalseConverter", new AnyFalseConverter() },
                { "ImageWebResourceConverter", new ImageWebResourceConverter() },
            };

            var inverseBooleanConverter = (IValueConverter)this.Resources["InverseBooleanConverter"];
            var allTrueConverter = (IMultiValueConverter)this.Resources["AllTrueConverter"];
            var imageWebResourceConverter = (IValueConverter)this.Resources["ImageWebResourceConverter"];

            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "StatusBarColor");

            // Main grid
            var mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                },
            };
            mainGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            // Navigation bar
            var navigationLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            navigationLayout.SetBinding(VisualElement.IsVisibleProperty, PageBinding("ShowNavigation"));
            Grid.SetColumn(navigationLayout, 0);
            Grid.SetRow(navigationLayout, 0);
            navigationLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "NavigationColor");

            var navigationGrid = new Grid
            {
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };

            // Back button, app icon and title
            var titleGrid = new Grid
            {
                Padding = new Thickness(6, 0),
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            Grid.SetColumn(titleGrid, 0);
            Grid.SetRow(titleGrid, 0);
            titleGrid.SetBinding(VisualElement.InputTransparentProperty, PageBinding("NavigationBackButton", inverseBooleanConverter));

            var backTapGesture = new TapGestureRecognizer();
            backTapGesture.Tapped += this.Back_Clicked;
            titleGrid.GestureRecognizers.Add(backTapGesture);

            var appIcon = new SvgCachedImage
            {
                Margin = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                WidthRequest = 40,
            };
            Grid.SetColumn(appIcon, 0);
            appIcon.SetBinding(CachedImage.SourceProperty, new Binding("AppIcon", converter: imageWebResourceConverter, source: Constants.Current));
            appIcon.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = allTrueConverter,
                Bindings =
                {
                    PageBinding("NavigationBackButton", inverseBooleanConverter),
                    PageBinding("IconIsVisible"),
                },
            });
            titleGrid.Children.Add(appIcon);

            var backLabel = new SPMLabel
            {
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
            };
            Grid.SetColumn(backLabel, 0);
            backLabel.SetBinding(VisualElement.IsVisibleProperty, PageBinding("NavigationBackButton"));
            backLabel.SetValue(SPMLabel.IconProperty, IconFontCode.Back);
            backLabel.SetDynamicResource(Label.TextColorProperty, "NavigationTextColor");
            backLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Large", source: Constants.Current));
            titleGrid.Children.Add(backLabel);

            var titleLabel = new SPMLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(SPMLabel.TextProperty, PageBinding("SPTitle"));
            titleLabel.SetDynamicResource(Label.TextColorProperty, "NavigationTextColor");
            titleLabel.SetValue(SPMLabel.IsTitleProperty, true);
            titleLabel.SetBinding(Label.FontSizeProperty, new Binding("FFontSize_XL", source: Constants.Current));
            titleLabel.Triggers.Add(new DataTrigger(typeof(SPMLabel))
            {
                Value = "True",
                Binding = new MultiBinding
                {
                    Converter = allTrueConverter,
                    Bindings =
                    {
                        PageBinding("NavigationBackButton", inverseBooleanConverter),
                        PageBinding("IconIsVisible", inverseBooleanConverter),
                    },
                },
                Setters =
                {
                    new Setter { Property = Label.PaddingProperty, Value = new Thickness(10, 0) },
                },
            });
            titleGrid.Children.Add(titleLabel);
            navigationGrid.Children.Add(titleGrid);

            // Notification button
            var notificationButton = new SPButton
            {
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            notificationButton.SetBinding(VisualElement.IsVisibleProperty, PageBinding("NotificationButtonIsVisible"));
            notificationButton.Clicked += this.Notifications_Clicked;
            Grid.SetColumn(notificationButton, 1);
            Grid.SetRow(notificationButton, 0);
            notificationButton.SetDynamicResource(SPButton.ColorProperty, "NavigationColor");
            notificationButton.SetValue(SPButton.ContentPaddingProperty, new Thickness(0));
            notificationButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));

            var notificationLayout = new RelativeLayout
            {
                Padding = new Thickness(0),
                InputTransparent = true,
            };

            var notificationLabel = new SPMLabel
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            notificationLabel.SetDynamicResource(Label.TextColorProperty, "NavigationTextColor");
            notificationLabel.SetValue(SPMLabel.IconProperty, IconFontCode.Notification);
            notificationLabel.SetBinding(Label.FontSizeProperty, new Binding("FFontSize_NavigationIcon", source: Constants.Current));
            notificationLayout.Children.Add(notificationLabel, Constraint.Constant(15), Constraint.Constant(12));

            var notificationCountImage = new SvgCachedImage
            {
                HeightRequest = 13,
                WidthRequest = 13,
                BitmapOptimizations = true,
            };
            notificationCountImage.SetBinding(CachedImage.SourceProperty, PageBinding("NotificationCountImage"));
            notificationLayout.Children.Add(notificationCountImage, Constraint.Constant(26), Constraint.Constant(26));

            notificationButton.SetValue(SPButton.ContentProperty, notificationLayout);
            navigationGrid.Children.Add(notificationButton);

            // Logout button
            var logoutButton = new SPButton
            {
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            Grid.SetColumn(logoutButton, 2);
            Grid.SetRow(logoutButton, 0);
            logoutButton.SetBinding(VisualElement.IsVisibleProperty, PageBinding("LogoutButtonIsVisible"));
            logoutButton.Clicked += this.Logout_Clicked;
            logoutButton.SetDynamicResource(SPButton.ColorProperty, "NavigationColor");
            logoutButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));

            var logoutLabel = new SPMLabel
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            logoutLabel.SetDynamicResource(Label.TextColorProperty, "NavigationTextColor");
            logoutLabel.SetValue(SPMLabel.IconProperty, IconFontCode.Logout);
            logoutLabel.SetBinding(Label.FontSizeProperty, new Binding("FFontSize_NavigationIcon", source: Constants.Current));

            logoutButton.SetValue(SPButton.ContentProperty, logoutLabel);
            navigationGrid.Children.Add(logoutButton);

            navigationLayout.Children.Add(navigationGrid);
            mainGrid.Children.Add(navigationLayout);

            // Page content
            var contentView = this.SPContentView;
            Grid.SetColumn(contentView, 0);
            Grid.SetRow(contentView, 1);
            Grid.SetRowSpan(contentView, 2);
            contentView.SetBinding(VisualElement.IsVisibleProperty, PageBinding("DefaultPageActivityIndicatorIsRunning", inverseBooleanConverter));
            contentView.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            contentView.SetBinding(ContentView.ContentProperty, PageBinding("SPContent"));
            contentView.HorizontalOptions = LayoutOptions.FillAndExpand;
            contentView.VerticalOptions = LayoutOptions.FillAndExpand;
            contentView.Padding = new Thickness(0);
            mainGrid.Children.Add(contentView);

            // Invisible content
            var invisibleContentView = new ContentView
            {
                IsVisible = false,
                Padding = new Thickness(0),
            };
            Grid.SetColumn(invisibleContentView, 0);
            Grid.SetRow(invisibleContentView, 1);
            Grid.SetRowSpan(invisibleContentView, 2);
            invisibleContentView.SetBinding(ContentView.ContentProperty, PageBinding("SPContentInvisible"));
            mainGrid.Children.Add(invisibleContentView);

            // Default loading overlay
            var loadingView = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            Grid.SetColumn(loadingView, 0);
            Grid.SetRow(loadingView, 1);
            Grid.SetRowSpan(loadingView, 2);
            loadingView.SetBinding(VisualElement.IsVisibleProperty, PageBinding("DefaultPageActivityIndicatorIsRunning"));
            loadingView.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                WidthRequest = 40,
                IsVisible = true,
                IsRunning = true,
                IsEnabled = true,
            };
            activityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "PrimaryColor");
            loadingView.Content = activityIndicator;
            mainGrid.Children.Add(loadingView);

            // Page progress bar
            var pageActivityIndicator = new PageActivityIndicator
            {
                HeightRequest = 2,
            };
            Grid.SetColumn(pageActivityIndicator, 0);
            Grid.SetRow(pageActivityIndicator, 1);
            pageActivityIndicator.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
            pageActivityIndicator.SetBinding(PageActivityIndicator.ColorProperty, PageBinding("PageActivityIndicatorColor"));
            pageActivityIndicator.SetBinding(PageActivityIndicator.IsRunningProperty, PageBinding("PageActivityIndicatorIsRunning"));
            mainGrid.Children.Add(pageActivityIndicator);

            // Safe footer area
            var footerLayout = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            Grid.SetColumn(footerLayout, 0);
            Grid.SetRow(footerLayout, 3);
            footerLayout.SetBinding(VisualElement.HeightRequestProperty, PageBinding("PaddingBottom"));
            footerLayout.SetBinding(VisualElement.BackgroundColorProperty, PageBinding("SafeFooterAreaColor"));
            mainGrid.Children.Add(footerLayout);

            this.PopupLayout.Content = mainGrid;
            this.Content = this.PopupLayout;
        }
    }
}
