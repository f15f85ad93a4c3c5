/*
 * Builds the TextBox control's visual tree in code: a tappable caption row, a framed input row
 * with icon, entry, clear and password buttons, an optional range slider, a busy shimmer, and
 * bulleted warning and error lists. Nearly every property is bound to the enclosing TextBox, so
 * its own properties drive visibility, colors and read-only state. TextBoxEntry, ButtonClear and
 * ButtonPassword stay null until InitializeComponent creates them and registers them in a name
 * scope.
 */
using Plugin.LatestVersion;
using WelsaNia.Controls;
using WelsaNia.Converter;
using WelsaNia.Extensions;
using WelsaNia.Fonts;
using WelsaNia.Resources;
using WelsaNia.Views.Controls.BaseControls;
using Syncfusion.SfRangeSlider.XForms;
using Syncfusion.XForms.Shimmer;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class TextBox : StackLayout, IEditorControl
    {
        /// <summary>
        /// The entry and the two icon buttons of the input row; created and named in
        /// InitializeComponent.
        /// </summary>
        private BaseEntry TextBoxEntry;
        private SPButton ButtonClear;
        private SPButton ButtonPassword;

        /// <summary>
        /// Uses the nearest TextBox up the visual tree as the source rather than the
        /// BindingContext, so these bindings read the control's own properties whatever data
        /// context the page sets.
        /// </summary>
        private static Binding AncestorBinding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null)
        {
            return new Binding(path, mode, converter, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(TextBox)));
        }

        /// <summary>
        /// Each Children.Add stacks a section below the previous one: caption and frame inside
        /// mainLayout, then the slider, shimmer, warnings and errors.
        /// </summary>
        private void InitializeComponent()
        {
            var inverseBooleanConverter = new InverseBooleanConverter();
            var allTrueConverter = new AllTrueConverter();
            var anyTrueConverter = new AnyTrueConverter();
            var isNullBooleanConverter = new IsNullBooleanConverter();
            var stringIsNullBooleanConverter = new StringIsNullBooleanConverter();

            Spacing = 0d;
            Resources.Add("InverseBooleanConverter", inverseBooleanConverter);
            Resources.Add("AllTrueConverter", allTrueConverter);
            Resources.Add("AnyTrueConverter", anyTrueConverter);
            Resources.Add("IsNullBooleanConverter", isNullBooleanConverter);
            Resources.Add("StringIsNullBooleanConverter", stringIsNullBooleanConverter);

            // Caption row
            var captionLabel = new SPMLabel { Padding = new Thickness(1d, 2d, 0d, 2d) };
            captionLabel.SetBinding(SPMLabel.TextProperty, AncestorBinding("Caption"));
            captionLabel.SetBinding(Label.TextColorProperty, AncestorBinding("CaptionColor"));
            captionLabel.SetBinding(Label.FontSizeProperty, AncestorBinding("CaptionFontSize"));
            captionLabel.SetBinding(Label.FontAttributesProperty, AncestorBinding("CaptionFontAttributes"));

            var helpLabel = new SPMLabel { Padding = new Thickness(1d, 0d) };
            helpLabel.SetValue(SPMLabel.IconProperty, IconFontCode.Help);
            helpLabel.SetBinding(Label.FontSizeProperty, AncestorBinding("CaptionFontSize"));
            helpLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
            helpLabel.SetBinding(IsVisibleProperty, AncestorBinding("HelpText", converter: stringIsNullBooleanConverter));

            var captionLayout = new StackLayout
            {
                Padding = new Thickness(0d),
                Spacing = 0d,
                Orientation = StackOrientation.Horizontal
            };
            captionLayout.SetBinding(HorizontalOptionsProperty, AncestorBinding("CaptionHorizontalOption"));
            captionLayout.SetBinding(IsVisibleProperty, AncestorBinding("Caption", converter: stringIsNullBooleanConverter));
            var captionTap = new TapGestureRecognizer();
            captionTap.Tapped += Info_Click;
            captionLayout.GestureRecognizers.Add(captionTap);
            captionLayout.Children.Add(captionLabel);
            captionLayout.Children.Add(helpLabel);

            // Input row
            var iconLabel = new SPMLabel
            {
                Padding = new Thickness(8d, 0d, 0d, 0d),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20d
            };
            iconLabel.SetBinding(SPMLabel.IconProperty, AncestorBinding("Icon"));
            iconLabel.SetBinding(Label.TextColorProperty, AncestorBinding("IconColor"));
            iconLabel.Triggers.Add(new DataTrigger(typeof(SPMLabel))
            {
                Binding = AncestorBinding("Icon"),
                Value = "None",
                Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
            });

            TextBoxEntry = new BaseEntry
            {
                StyleId = "TextBoxEntry",
                FontFamily = "AppFont",
                Margin = new Thickness(8d, 0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            TextBoxEntry.SetBinding(InputView.KeyboardProperty, AncestorBinding("InputKeyBoard"));
            TextBoxEntry.SetBinding(Entry.TextProperty, AncestorBinding("Text", BindingMode.TwoWay));
            TextBoxEntry.SetBinding(Entry.PlaceholderProperty, AncestorBinding("Placeholder"));
            TextBoxEntry.SetBinding(Entry.PlaceholderColorProperty, AncestorBinding("PlaceholderColor"));
            TextBoxEntry.SetBinding(Entry.IsPasswordProperty, AncestorBinding("IsPasswordActive"));
            TextBoxEntry.Focused += Entry_Focused;
            TextBoxEntry.Unfocused += Entry_Unfocused;
            TextBoxEntry.FontSize = Device.GetNamedSize(NamedSize.Small, TextBoxEntry);
            var entryReadOnly = new MultiBinding { Converter = anyTrueConverter };
            entryReadOnly.Bindings.Add(AncestorBinding("Enabled", converter: inverseBooleanConverter));
            entryReadOnly.Bindings.Add(AncestorBinding("ReadOnly"));
            TextBoxEntry.SetBinding(InputView.IsReadOnlyProperty, entryReadOnly);

            ButtonClear = CreateIconButton("ButtonClear", IconFontCode.Delete, Clear_Clicked);
            var clearVisible = new MultiBinding { Converter = allTrueConverter };
            clearVisible.Bindings.Add(AncestorBinding("ClearButtonVisible"));
            clearVisible.Bindings.Add(AncestorBinding("Enabled"));
            clearVisible.Bindings.Add(AncestorBinding("ReadOnly", converter: inverseBooleanConverter));
            ButtonClear.SetBinding(IsVisibleProperty, clearVisible);

            ButtonPassword = CreateIconButton("ButtonPassword", IconFontCode.Eye, Password_Clicked);
            var passwordVisible = new MultiBinding { Converter = allTrueConverter };
            passwordVisible.Bindings.Add(AncestorBinding("IsPassword"));
            passwordVisible.Bindings.Add(AncestorBinding("Enabled"));
            passwordVisible.Bindings.Add(AncestorBinding("ReadOnly", converter: inverseBooleanConverter));
            ButtonPassword.SetBinding(IsVisibleProperty, passwordVisible);

            var inputRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40d,
                Padding = new Thickness(0d),
                Spacing = 0d
            };
            inputRow.Children.Add(iconLabel);
            inputRow.Children.Add(TextBoxEntry);
            inputRow.Children.Add(ButtonClear);
            inputRow.Children.Add(ButtonPassword);

            var frameContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0d),
                Spacing = 0d
            };
            frameContent.Children.Add(inputRow);

            var frame = new Frame
            {
                Padding = new Thickness(0d),
                CornerRadius = 0f,
                BackgroundColor = Color.White,
                HasShadow = false,
                Content = frameContent
            };
            frame.SetBinding(Frame.BorderColorProperty, AncestorBinding("BorderColor"));
            frame.Triggers.Add(new DataTrigger(typeof(Frame))
            {
                Binding = AncestorBinding("Enabled"),
                Value = "False",
                Setters = { new Setter { Property = BackgroundColorProperty, Value = Color.FromHex("#f4f4f4") } }
            });
            frame.Triggers.Add(new DataTrigger(typeof(Frame))
            {
                Binding = AncestorBinding("ReadOnly"),
                Value = "True",
                Setters = { new Setter { Property = BackgroundColorProperty, Value = Color.FromHex("#f4f4f4") } }
            });

            var mainLayout = new StackLayout
            {
                Padding = new Thickness(0d),
                Spacing = 0d,
                Orientation = StackOrientation.Vertical
            };
            mainLayout.SetBinding(BackgroundColorProperty, AncestorBinding("ControlColor"));
            mainLayout.Children.Add(captionLayout);
            mainLayout.Children.Add(frame);
            Children.Add(mainLayout);

            // Slider
            var slider = new SfRangeSlider
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 30d
            };
            slider.SetBinding(IsEnabledProperty, AncestorBinding("SliderEnabled"));
            slider.SetValue(SfRangeSlider.ThumbSizeProperty, 1d);
            slider.SetDynamicResource(SfRangeSlider.KnobColorProperty, "PrimaryColor");
            slider.SetDynamicResource(SfRangeSlider.ThumbBorderColorProperty, "PrimaryColor");
            slider.SetValue(SfRangeSlider.TrackColorProperty, Color.FromHex("#e6e6e6"));
            slider.SetValue(SfRangeSlider.TrackSelectionColorProperty, Color.FromHex("#8c8c8c"));
            slider.SetValue(SfRangeSlider.ShowValueLabelProperty, false);
            slider.SetValue(SfRangeSlider.ShowRangeProperty, false);
            slider.SetValue(SfRangeSlider.ShowCustomLabelProperty, false);
            slider.SetValue(SfRangeSlider.SnapsToProperty, SnapsTo.None);
            slider.SetValue(SfRangeSlider.ToolTipPlacementProperty, ToolTipPlacement.TopLeft);
            slider.SetValue(SfRangeSlider.TickPlacementProperty, TickPlacement.None);
            slider.SetValue(SfRangeSlider.OrientationProperty, Syncfusion.SfRangeSlider.XForms.Orientation.Horizontal);
            slider.DragStarted += RangeSlider_DragStarted;
            slider.DragCompleted += RangeSlider_DragCompleted;
            slider.SetBinding(SfRangeSlider.ValueProperty, AncestorBinding("SliderValue", BindingMode.TwoWay));
            slider.SetBinding(SfRangeSlider.StepFrequencyProperty, AncestorBinding("SliderStep"));

            var sliderMargin = new OnPlatform<Thickness>();
            sliderMargin.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = new Thickness(-15d, 0d) });
            sliderMargin.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = new Thickness(-12d, 0d) });
            slider.Margin = sliderMargin;

            slider.Triggers.Add(new DataTrigger(typeof(SfRangeSlider))
            {
                Binding = new Binding("IsEnabled", source: new RelativeBindingSource(RelativeBindingSourceMode.Self)),
                Value = "False",
                Setters =
                {
                    new Setter { Property = SfRangeSlider.KnobColorProperty, Value = Color.FromHex("#e6e6e6") },
                    new Setter { Property = SfRangeSlider.ThumbBorderColorProperty, Value = Color.FromHex("#e6e6e6") }
                }
            });
            slider.Triggers.Add(new DataTrigger(typeof(SfRangeSlider))
            {
                Binding = AncestorBinding("MinVal", converter: isNullBooleanConverter),
                Value = "False",
                Setters =
                {
                    new Setter { Property = SfRangeSlider.RangeStartProperty, Value = AncestorBinding("MinVal") },
                    new Setter { Property = SfRangeSlider.MinimumProperty, Value = AncestorBinding("MinVal") }
                }
            });
            slider.Triggers.Add(new DataTrigger(typeof(SfRangeSlider))
            {
                Binding = AncestorBinding("MaxVal", converter: isNullBooleanConverter),
                Value = "False",
                Setters =
                {
                    new Setter { Property = SfRangeSlider.RangeEndProperty, Value = AncestorBinding("MaxVal") },
                    new Setter { Property = SfRangeSlider.MaximumProperty, Value = AncestorBinding("MaxVal") }
                }
            });

            var sliderContainer = new ContentView
            {
                Padding = new Thickness(0d, 0d, 0d, 15d),
                Margin = new Thickness(0d, -15d),
                Content = slider
            };
            sliderContainer.SetBinding(IsVisibleProperty, AncestorBinding("IsSliderActive"));
            Children.Add(sliderContainer);

            // Busy shimmer
            var shimmerGrid = new Grid { Padding = new Thickness(0d) };
            var shimmerView = new ShimmerView
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1d
            };
            Grid.SetColumn(shimmerView, 0);
            Grid.SetRow(shimmerView, 0);
            shimmerGrid.Children.Add(shimmerView);

            var shimmer = new SfShimmer { HorizontalOptions = LayoutOptions.FillAndExpand };
            shimmer.SetBinding(SfShimmer.IsActiveProperty, AncestorBinding("IsBusy"));
            shimmer.SetBinding(IsVisibleProperty, AncestorBinding("IsBusy"));
            shimmer.SetValue(SfShimmer.AnimationDurationProperty, 1200d);
            shimmer.SetValue(SfShimmer.TypeProperty, ShimmerTypes.Custom);
            shimmer.SetDynamicResource(SfShimmer.ColorProperty, "LightColor");
            shimmer.SetDynamicResource(SfShimmer.WaveColorProperty, "PrimaryColor");
            shimmer.SetValue(SfShimmer.CustomViewProperty, shimmerGrid);

            var shimmerLayout = new StackLayout
            {
                Padding = new Thickness(0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1d
            };
            shimmerLayout.Children.Add(shimmer);
            Children.Add(shimmerLayout);

            // Validation messages
            var warningsLayout = new StackLayout { Padding = new Thickness(0d), Spacing = 2d };
            warningsLayout.SetBinding(BindableLayout.ItemsSourceProperty, AncestorBinding("ValidationWarnings"));
            var warningTemplate = new DataTemplate();
            ((IDataTemplate)warningTemplate).LoadTemplate = new ValidationWarningTemplate
            {
                parentValues = new object[] { warningTemplate, warningsLayout, this },
                root = this
            }.LoadDataTemplate;
            BindableLayout.SetItemTemplate(warningsLayout, warningTemplate);
            Children.Add(warningsLayout);

            var errorsLayout = new StackLayout { Padding = new Thickness(0d), Spacing = 2d };
            errorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, AncestorBinding("ValidationErrors"));
            var errorTemplate = new DataTemplate();
            ((IDataTemplate)errorTemplate).LoadTemplate = new ValidationErrorTemplate
            {
                parentValues = new object[] { errorTemplate, errorsLayout, this },
                root = this
            }.LoadDataTemplate;
            BindableLayout.SetItemTemplate(errorsLayout, errorTemplate);
            Children.Add(errorsLayout);

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("TextBoxEntry", TextBoxEntry);
            nameScope.RegisterName("ButtonClear", ButtonClear);
            nameScope.RegisterName("ButtonPassword", ButtonPassword);
        }

        /// <summary>
        /// Returns a 40x40 transparent button that ignores focus; its content label binds to the
        /// button's own Icon, so the icon passed here is what shows.
        /// </summary>
        private static SPButton CreateIconButton(string name, object icon, EventHandler clicked)
        {
            var button = new SPButton { StyleId = name };
            button.SetValue(SPButton.HeightRequestProperty, 40d);
            button.SetValue(SPButton.WidthRequestProperty, 40d);
            button.SetValue(SPButton.IgnoreFocusProperty, true);
            button.Clicked += clicked;
            button.SetValue(SPButton.IconColorProperty, Color.Black);
            button.SetValue(SPButton.ColorProperty, Color.Transparent);
            button.SetValue(SPButton.ContentPaddingProperty, new Thickness(0d));
            button.SetValue(SPButton.TextIconSpacingProperty, 0d);
            button.SetValue(SPButton.IconProperty, icon);

            var content = new SPMLabel
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            content.SetBinding(SPMLabel.IconProperty, new Binding("Icon", source: button));
            button.SetValue(SPButton.ContentProperty, content);
            return button;
        }

        /// <summary>
        /// Loaders of the item templates of the warning and error lists. parentValues and root
        /// are set by InitializeComponent; each item's label comes from the message templates
        /// below.
        /// </summary>
        private sealed class ValidationWarningTemplate
        {
            internal object[] parentValues;
            internal TextBox root;

            internal object LoadDataTemplate()
            {
                // Builds a fresh template on each load, while the error loader reuses the shared
                // _errorItemTemplate; both yield one label per message.
                return CreateWarningItemTemplate().CreateContent();
            }
        }

        private sealed class ValidationErrorTemplate
        {
            internal object[] parentValues;
            internal TextBox root;

            internal object LoadDataTemplate()
            {
                return _errorItemTemplate.CreateContent();
            }
        }

        static DataTemplate CreateWarningItemTemplate() {
            return new DataTemplate(() => {
                var label = new WelsaNia.Controls.SPMLabel();
                // Binds to the item itself, so a message "Required" shows as "• Required".
                label.SetBinding(WelsaNia.Controls.SPMLabel.TextProperty, new Binding(".", stringFormat: "• {0}"));
                label.SetDynamicResource(Label.TextColorProperty, "WarningColor");
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, label);
                return label;
            });
        }

        /// <summary>
        /// One template shared by every TextBox; each CreateContent call still makes a new label.
        /// </summary>
        static readonly DataTemplate _errorItemTemplate = new DataTemplate(() =>
        {
            var label = new SPMLabel();
            label.SetBinding(SPMLabel.TextProperty, new Binding { StringFormat = "• {0}", Path = "." });
            label.SetDynamicResource(Label.TextColorProperty, "ErrorColor");
            label.FontSize = Device.GetNamedSize(NamedSize.Micro, label);
            return label;
        });
    }
}
