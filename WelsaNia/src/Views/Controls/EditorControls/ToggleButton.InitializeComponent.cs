/*
 * Builds the ToggleButton's visual tree in code: a caption row with a help icon, a bordered
 * horizontal scroller of option buttons, a shimmer placeholder, and lists of validation warnings
 * and errors. Nearly every part binds to the nearest ToggleButton ancestor, so it follows the
 * control's own properties. InitializeComponent registers the converters in Resources before any
 * item is created, and the option buttons later fetch them by key through FindTemplateResource.
 * Each option's colours come from ToggleButtonConverter, which gets the option item and the
 * control's SelectedItem.
 */
using System;

using WelsaNia.Controls;
using WelsaNia.Converter;
using WelsaNia.Fonts;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class ToggleButton : StackLayout, IEditorControl
    {
		/// <summary>
		/// Both are null until InitializeComponent assigns them.
		/// </summary>
		private SPScrollView ToggleScrollView;
		private StackLayout ShimmerView;

		// Binding to a property of the surrounding toggle button
		private static Binding AncestorBinding(string path, IValueConverter converter = null)
		{
			// Every binding resolves against the nearest ToggleButton ancestor, so the parts
			// follow the control's own properties.
			return new Binding(path,
				converter: converter,
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ToggleButton)));
		}

		// Builds the layout of the control
		private void InitializeComponent()
		{
			Spacing = 0d;

			var stringIsNullBooleanConverter = new StringIsNullBooleanConverter();
			Resources.Add("InverseBooleanConverter", new InverseBooleanConverter());
			Resources.Add("AllTrueConverter", new AllTrueConverter());
			Resources.Add("StringIsNullBooleanConverter", stringIsNullBooleanConverter);
			Resources.Add("ToggleButtonConverter", new ToggleButtonConverter());

			// Caption, help icon and the options
			var contentLayout = new StackLayout
			{
				Padding = new Thickness(0d),
				Spacing = 0d,
				Orientation = StackOrientation.Vertical
			};
			contentLayout.SetBinding(VisualElement.BackgroundColorProperty, AncestorBinding("ControlColor"));

			var captionLayout = new StackLayout
			{
				Padding = new Thickness(0d),
				Spacing = 0d,
				Orientation = StackOrientation.Horizontal
			};
			captionLayout.SetBinding(View.HorizontalOptionsProperty, AncestorBinding("CaptionHorizontalOption"));
			captionLayout.SetBinding(VisualElement.IsVisibleProperty, AncestorBinding("Caption", stringIsNullBooleanConverter));

			var infoTap = new TapGestureRecognizer();
			infoTap.Tapped += Info_Click;
			captionLayout.GestureRecognizers.Add(infoTap);

			var captionLabel = new SPMLabel
			{
				Padding = new Thickness(1d, 2d, 0d, 2d)
			};
			captionLabel.SetBinding(SPMLabel.TextProperty, AncestorBinding("Caption"));
			captionLabel.SetBinding(Label.TextColorProperty, AncestorBinding("CaptionColor"));
			captionLabel.SetBinding(Label.FontSizeProperty, AncestorBinding("CaptionFontSize"));
			captionLabel.SetBinding(Label.FontAttributesProperty, AncestorBinding("CaptionFontAttributes"));
			captionLayout.Children.Add(captionLabel);

			var helpLabel = new SPMLabel
			{
				Padding = new Thickness(1d, 0d)
			};
			helpLabel.SetValue(SPMLabel.IconProperty, IconFontCode.Help);
			helpLabel.SetBinding(Label.FontSizeProperty, AncestorBinding("CaptionFontSize"));
			helpLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
			helpLabel.SetBinding(VisualElement.IsVisibleProperty, AncestorBinding("HelpText", stringIsNullBooleanConverter));
			captionLayout.Children.Add(helpLabel);

			contentLayout.Children.Add(captionLayout);

			var frame = new Frame
			{
				Padding = new Thickness(0d),
				CornerRadius = 0f,
				BackgroundColor = Color.White,
				HasShadow = false
			};
			frame.SetBinding(Frame.BorderColorProperty, AncestorBinding("BorderColor"));

			var disabledTrigger = new DataTrigger(typeof(Frame))
			{
				Binding = AncestorBinding("Enabled"),
				Value = "False"
			};
			disabledTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray });
			frame.Triggers.Add(disabledTrigger);

			var readOnlyTrigger = new DataTrigger(typeof(Frame))
			{
				Binding = AncestorBinding("ReadOnly"),
				Value = "True"
			};
			readOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray });
			frame.Triggers.Add(readOnlyTrigger);

			ToggleScrollView = new SPScrollView
			{
				Orientation = ScrollOrientation.Horizontal,
				Padding = new Thickness(0d),
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var optionsLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 40d,
				Padding = new Thickness(0d),
				Spacing = 2d
			};
			optionsLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightColor");
			optionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, AncestorBinding("DataSource"));
			BindableLayout.SetItemTemplate(optionsLayout, new DataTemplate(CreateOptionTemplate));

			ToggleScrollView.Content = optionsLayout;
			frame.Content = ToggleScrollView;
			contentLayout.Children.Add(frame);
			Children.Add(contentLayout);

			// Loading placeholder
			ShimmerView = new StackLayout
			{
				Padding = new Thickness(0d),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 1d
			};

			var shimmer = new SfShimmer
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				AnimationDuration = 1200d,
				Type = ShimmerTypes.Profile
			};
			shimmer.SetBinding(SfShimmer.IsActiveProperty, AncestorBinding("IsBusy"));
			shimmer.SetBinding(VisualElement.IsVisibleProperty, AncestorBinding("IsBusy"));
			shimmer.SetDynamicResource(SfShimmer.ColorProperty, "LightColor");
			shimmer.SetDynamicResource(SfShimmer.WaveColorProperty, "PrimaryColor");

			var shimmerGrid = new Grid
			{
				Padding = new Thickness(0d)
			};
			var shimmerLine = new Syncfusion.XForms.Shimmer.ShimmerView
			{
				IsVisible = true,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 1d
			};
			Grid.SetColumn(shimmerLine, 0);
			Grid.SetRow(shimmerLine, 0);
			shimmerGrid.Children.Add(shimmerLine);
			shimmer.CustomView = shimmerGrid;

			ShimmerView.Children.Add(shimmer);
			Children.Add(ShimmerView);

			// Validation warnings
			var warningsLayout = new StackLayout
			{
				Padding = new Thickness(0d),
				Spacing = 2d
			};
			warningsLayout.SetBinding(BindableLayout.ItemsSourceProperty, AncestorBinding("ValidationWarnings"));
			BindableLayout.SetItemTemplate(warningsLayout, new DataTemplate(CreateWarningTemplate));
			Children.Add(warningsLayout);

			// Validation errors
			var errorsLayout = new StackLayout
			{
				Padding = new Thickness(0d),
				Spacing = 2d
			};
			errorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, AncestorBinding("ValidationErrors"));
			BindableLayout.SetItemTemplate(errorsLayout, new DataTemplate(CreateErrorTemplate));
			Children.Add(errorsLayout);
		}

		// Builders of the option, warning and error items that InitializeComponent uses as
		// item templates
		private object CreateOptionTemplate() => CreateItemTemplate().CreateContent();
		/// <summary>
		/// The message templates are field initializers, so they already exist before
		/// InitializeComponent hands these builders to the layouts.
		/// </summary>
		private object CreateWarningTemplate() => warningMessageTemplate.CreateContent();
		private object CreateErrorTemplate() => errorMessageTemplate.CreateContent();

        /// <summary>
        /// Every call makes a new DataTemplate, and CreateOptionTemplate calls it once for each
        /// option item.
        /// </summary>
        private DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemButton = new SPButton();
                itemButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0.0));
                itemButton.SetBinding(SPButton.TextProperty, "DisplayText");
                itemButton.Clicked += ToggleItem_Clicked;

                // The button is enabled from Enabled and the inverted ReadOnly, both passed to
                // AllTrueConverter.
                var enabledBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindTemplateResource("AllTrueConverter")
                };
                enabledBinding.Bindings.Add(new Binding("Enabled",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ToggleButton))));
                enabledBinding.Bindings.Add(new Binding("ReadOnly",
                    converter: (IValueConverter)FindTemplateResource("InverseBooleanConverter"),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ToggleButton))));
                itemButton.SetBinding(SPButton.IsEnabledProperty, enabledBinding);

                var colorBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindTemplateResource("ToggleButtonConverter"),
                    ConverterParameter = "BackgroundColor"
                };
                // The button's own BindingContext is its option item, so the converter gets the
                // item and SelectedItem, and the parameter picks which colour it returns.
                colorBinding.Bindings.Add(new Binding("BindingContext", source: RelativeBindingSource.Self));
                colorBinding.Bindings.Add(new Binding("SelectedItem",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ToggleButton))));
                itemButton.SetBinding(SPButton.ColorProperty, colorBinding);

                var textColorBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindTemplateResource("ToggleButtonConverter"),
                    ConverterParameter = "TextColor"
                };
                textColorBinding.Bindings.Add(new Binding("BindingContext", source: RelativeBindingSource.Self));
                textColorBinding.Bindings.Add(new Binding("SelectedItem",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ToggleButton))));
                itemButton.SetBinding(SPButton.TextColorProperty, textColorBinding);

                return itemButton;
            });
        }

        /// <summary>
        /// Looks in the control's Resources first, then in the application's, and returns null if
        /// neither has the key.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        // Item templates for the bulleted warning and error message lists
        private readonly DataTemplate warningMessageTemplate = CreateMessageTemplate("WarningColor");
        private readonly DataTemplate errorMessageTemplate = CreateMessageTemplate("ErrorColor");

        /// <summary>
        /// The colour comes from a dynamic resource, so each label follows theme changes to that
        /// key.
        /// </summary>
        private static DataTemplate CreateMessageTemplate(string colorResourceKey)
        {
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                // "." binds the whole message item, so a message "Required" shows as "• Required".
                label.SetBinding(SPMLabel.TextProperty, new Binding(".", stringFormat: "• {0}"));
                label.SetDynamicResource(Label.TextColorProperty, colorResourceKey);
                // The Micro named size is worked out once, when the label is created.
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, label);
                return label;
            });
        }
	}
}
