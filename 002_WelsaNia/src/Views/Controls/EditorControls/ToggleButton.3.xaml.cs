using System;

using WelsaNia.Controls;
using WelsaNia.Converter;
using WelsaNia.Fonts;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToggleButton : StackLayout, IEditorControl
    {
		/// <summary>
		/// Assigned in InitializeComponent, so it is non-null once the constructor has run.
		/// </summary>
		private SPScrollView ToggleScrollView;
		private StackLayout ShimmerView;

		//--------------------------------

		ToggleButton root;

		public ToggleButton()
        {
            InitializeComponent();
			// Keeps a reference to this control after the layout is built.
			root = this;

		}

		// Binding to a property of the binding context of the surrounding toggle button
		private static Binding AncestorBinding(string path, IValueConverter converter = null)
		{
			// Every binding resolves against the binding context of the nearest ToggleButton
			// ancestor, so the control follows whatever context its host sets.
			return new Binding(path,
				converter: converter,
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ToggleButton)));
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

		// Click event on the help/info
		public void Info_Click(object sender, EventArgs e)
		{
			// Title and HelpText come from members not shown in this file.
			Mvvm.AppShell.Current.DisplayAlert(Title, HelpText, "Ok");
		}
	}
}
