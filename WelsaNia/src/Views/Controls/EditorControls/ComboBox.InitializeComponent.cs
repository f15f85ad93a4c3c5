#pragma warning disable CS0108 // Member hides inherited member; missing new keyword

using System;
using WelsaNia.Controls;
using WelsaNia.Converter;
using WelsaNia.Fonts;
using WelsaNia.Locales;
using WelsaNia.Resources;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class ComboBox : StackLayout, IEditorControl
    {
        /// <summary>
        /// Builds the layout of the control with all its subcontrols.
        /// </summary>
        private void InitializeComponent()
        {
            var localesConverter = new LocalesConverter();
            var comboBoxMultiConverter = new ComboBoxMultiConverter();
            var inverseBooleanConverter = new InverseBooleanConverter();
            var isNullBooleanConverter = new IsNullBooleanConverter();
            var isNotNullBooleanConverter = new IsNotNullBooleanConverter();
            var allTrueConverter = new AllTrueConverter();
            var stringIsNullBooleanConverter = new StringIsNullBooleanConverter();

            Binding ParentBinding(string path, IValueConverter converter = null) =>
                new Binding(path, converter: converter,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ComboBox)));

            Spacing = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Resources.Add("LocalesConverter", localesConverter);
            Resources.Add("ComboBoxMultiConverter", comboBoxMultiConverter);
            Resources.Add("InverseBooleanConverter", inverseBooleanConverter);
            Resources.Add("IsNullBooleanConverter", isNullBooleanConverter);
            Resources.Add("IsNotNullBooleanConverter", isNotNullBooleanConverter);
            Resources.Add("AllTrueConverter", allTrueConverter);
            Resources.Add("StringIsNullBooleanConverter", stringIsNullBooleanConverter);

            #region "Caption and input"
            var contentLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            // Caption row with help icon
            var captionLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };
            captionLayout.SetBinding(View.HorizontalOptionsProperty, ParentBinding("CaptionHorizontalOption"));
            captionLayout.SetBinding(VisualElement.IsVisibleProperty, ParentBinding("Caption", stringIsNullBooleanConverter));
            var captionTap = new TapGestureRecognizer();
            captionTap.Tapped += Info_Click;
            captionLayout.GestureRecognizers.Add(captionTap);

            var captionLabel = new SPMLabel { Padding = new Thickness(1, 2, 0, 2) };
            captionLabel.SetBinding(SPMLabel.TextProperty, ParentBinding("Caption"));
            captionLabel.SetBinding(Label.TextColorProperty, ParentBinding("CaptionColor"));
            captionLabel.SetBinding(Label.FontSizeProperty, ParentBinding("CaptionFontSize"));
            captionLabel.SetBinding(Label.FontAttributesProperty, ParentBinding("CaptionFontAttributes"));
            captionLayout.Children.Add(captionLabel);

            var helpIcon = new SPMLabel { Padding = new Thickness(1, 0) };
            helpIcon.SetValue(SPMLabel.IconProperty, IconFontCode.Help);
            helpIcon.SetBinding(Label.FontSizeProperty, ParentBinding("CaptionFontSize"));
            helpIcon.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
            helpIcon.SetBinding(VisualElement.IsVisibleProperty, ParentBinding("HelpText", stringIsNullBooleanConverter));
            captionLayout.Children.Add(helpIcon);
            contentLayout.Children.Add(captionLayout);

            // Bordered input area
            var borderFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 0,
                BackgroundColor = Color.White,
                HasShadow = false
            };
            borderFrame.SetBinding(Frame.BorderColorProperty, ParentBinding("BorderColor"));

            var disabledTrigger = new DataTrigger(typeof(Frame)) { Binding = ParentBinding("Enabled"), Value = "False" };
            disabledTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#f4f4f4") });
            borderFrame.Triggers.Add(disabledTrigger);

            var readOnlyTrigger = new DataTrigger(typeof(Frame)) { Binding = ParentBinding("ReadOnly"), Value = "True" };
            readOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#f4f4f4") });
            borderFrame.Triggers.Add(readOnlyTrigger);

            var frameLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Padding = new Thickness(0),
                Spacing = 0
            };

            var inputLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var iconLabel = new SPMLabel
            {
                Padding = new Thickness(8, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            iconLabel.SetBinding(SPMLabel.IconProperty, ParentBinding("Icon"));
            iconLabel.SetBinding(Label.TextColorProperty, ParentBinding("IconColor"));
            iconLabel.FontSize = 20;
            var noIconTrigger = new DataTrigger(typeof(SPMLabel)) { Binding = ParentBinding("Icon"), Value = "None" };
            noIconTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            iconLabel.Triggers.Add(noIconTrigger);
            inputLayout.Children.Add(iconLabel);

            var scrollView = new SPScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var selectButton = new SPButton();
            selectButton.Clicked += Combobox_Click;
            selectButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
            selectButton.SetValue(SPButton.ContentPaddingProperty, new Thickness(0));
            selectButton.SetValue(SPButton.ColorProperty, Color.Transparent);
            selectButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            selectButton.VerticalOptions = LayoutOptions.FillAndExpand;

            var selectedContent = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            // Placeholder shown while nothing is selected
            var placeholderLabel = new SPMLabel();
            placeholderLabel.SetBinding(VisualElement.IsVisibleProperty, ParentBinding("SelectedItem", isNullBooleanConverter));
            placeholderLabel.SetBinding(SPMLabel.TextProperty, new Binding("Locales", converter: localesConverter, converterParameter: "Andere.Combobox.Bitte_auswählen", source: StringLocator.Current));
            placeholderLabel.SetBinding(Label.TextColorProperty, ParentBinding("PlaceholderColor"));
            placeholderLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(SPMLabel));
            placeholderLabel.Margin = new Thickness(8, 0);
            placeholderLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            placeholderLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            placeholderLabel.VerticalTextAlignment = TextAlignment.Center;
            selectedContent.Children.Add(placeholderLabel);

            // Text of the selected item
            var selectedTextLabel = new SPMLabel();
            selectedTextLabel.SetBinding(VisualElement.IsVisibleProperty, ParentBinding("SelectedItem", isNotNullBooleanConverter));
            selectedTextLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(SPMLabel));
            selectedTextLabel.Margin = new Thickness(8, 0);
            selectedTextLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            selectedTextLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            selectedTextLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            selectedTextLabel.VerticalTextAlignment = TextAlignment.Center;
            var selectedTextBinding = new MultiBinding { Converter = comboBoxMultiConverter };
            selectedTextBinding.Bindings.Add(ParentBinding("SelectedItem"));
            selectedTextBinding.Bindings.Add(ParentBinding("DisplayMember"));
            selectedTextLabel.SetBinding(SPMLabel.TextProperty, selectedTextBinding);
            selectedContent.Children.Add(selectedTextLabel);

            // Drop-down indicator
            var chevronLabel = new SPMLabel();
            chevronLabel.SetBinding(VisualElement.IsVisibleProperty, ParentBinding("SelectedItem", isNullBooleanConverter));
            chevronLabel.SetValue(SPMLabel.IconProperty, IconFontCode.ChevronDown);
            chevronLabel.WidthRequest = 38;
            chevronLabel.HeightRequest = 40;
            chevronLabel.HorizontalOptions = LayoutOptions.End;
            chevronLabel.HorizontalTextAlignment = TextAlignment.Center;
            chevronLabel.VerticalTextAlignment = TextAlignment.Center;
            chevronLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_XL", source: Constants.Current));
            chevronLabel.SetBinding(Label.TextColorProperty, ParentBinding("PlaceholderColor"));
            selectedContent.Children.Add(chevronLabel);

            selectButton.SetValue(SPButton.ContentProperty, selectedContent);
            scrollView.Content = selectButton;
            inputLayout.Children.Add(scrollView);
            frameLayout.Children.Add(inputLayout);

            // Clear button
            var clearButton = new SPButton();
            clearButton.SetValue(SPButton.HeightRequestProperty, 40d);
            clearButton.SetValue(SPButton.WidthRequestProperty, 40d);
            clearButton.HorizontalOptions = LayoutOptions.End;
            clearButton.SetValue(SPButton.IgnoreFocusProperty, true);
            clearButton.Clicked += Clear_Clicked;
            clearButton.SetValue(SPButton.IconColorProperty, Color.Black);
            clearButton.SetValue(SPButton.ColorProperty, Color.Transparent);
            clearButton.SetValue(SPButton.ContentPaddingProperty, new Thickness(0));
            clearButton.SetValue(SPButton.TextIconSpacingProperty, 0d);
            clearButton.SetValue(SPButton.IconProperty, IconFontCode.Delete);
            var clearVisibleBinding = new MultiBinding { Converter = allTrueConverter };
            clearVisibleBinding.Bindings.Add(ParentBinding("ClearButtonVisible"));
            clearVisibleBinding.Bindings.Add(ParentBinding("Enabled"));
            clearVisibleBinding.Bindings.Add(ParentBinding("ReadOnly", inverseBooleanConverter));
            clearButton.SetBinding(VisualElement.IsVisibleProperty, clearVisibleBinding);
            frameLayout.Children.Add(clearButton);

            borderFrame.Content = frameLayout;
            contentLayout.Children.Add(borderFrame);
            Children.Add(contentLayout);
            #endregion

            #region "Busy indicator"
            var shimmer = new SfShimmer();
            shimmer.SetBinding(SfShimmer.IsActiveProperty, ParentBinding("IsBusy"));
            shimmer.SetBinding(VisualElement.IsVisibleProperty, ParentBinding("IsBusy"));
            shimmer.HorizontalOptions = LayoutOptions.FillAndExpand;
            shimmer.SetValue(SfShimmer.AnimationDurationProperty, 1200d);
            shimmer.SetValue(SfShimmer.TypeProperty, (ShimmerTypes)2);
            shimmer.SetDynamicResource(SfShimmer.ColorProperty, "LightColor");
            shimmer.SetDynamicResource(SfShimmer.WaveColorProperty, "PrimaryColor");

            var shimmerGrid = new Grid { Padding = new Thickness(0) };
            var shimmerView = new ShimmerView
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1
            };
            Grid.SetColumn(shimmerView, 0);
            Grid.SetRow(shimmerView, 0);
            shimmerGrid.Children.Add(shimmerView);
            shimmer.SetValue(SfShimmer.CustomViewProperty, shimmerGrid);
            Children.Add(shimmer);
            #endregion

            #region "Validation messages"
            var warningsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            warningsLayout.SetBinding(BindableLayout.ItemsSourceProperty, ParentBinding("ValidationWarnings"));
            Children.Add(warningsLayout);

            var errorsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            errorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, ParentBinding("ValidationErrors"));
            Children.Add(errorsLayout);
            #endregion
        }
    }
}
