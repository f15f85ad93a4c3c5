/*
 * Builds the FilePicker's whole visual tree in code, with no XAML. The control stacks four parts
 * vertically: a caption row over a framed input row, a thin busy bar, a warning list and an error
 * list. Nearly every element reads its state through FromPicker, which binds to the enclosing
 * FilePicker instance. The input row holds a name entry and a file button that swap on EditMode,
 * followed by attachment, camera, edit and clear buttons. Each button's visibility comes from a
 * multi-binding over the picker's Enabled, ReadOnly and ClearButtonVisible flags, plus EditMode or
 * CameraAllowed for some buttons.
 */
using System;
using System.IO;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using WelsaNia.Fonts;
using Syncfusion.SfImageEditor.XForms;
using WelsaNia.Controls;
using WelsaNia.Converter;
using WelsaNia.Resources;
using WelsaNia.Views.Controls.BaseControls;
using FFImageLoading.Svg.Forms;
using Syncfusion.XForms.Shimmer;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class FilePicker : StackLayout, IEditorControl
    {
        /// <summary>
        /// The entry in which the file name is edited; created in InitializeComponent.
        /// </summary>
        private BaseEntry EditEntry;

        /// <summary>
        /// Creates a binding whose source is the nearest ancestor of type FilePicker. Any element
        /// placed inside this control therefore resolves the path against this picker instance, not
        /// against its BindingContext. Resolution happens once the element is attached under the
        /// picker, so bindings set before the Children.Add calls still work.
        /// </summary>
        private static Binding FromPicker (string path, IValueConverter converter = null, BindingMode mode = BindingMode.Default)
        {
            return new Binding (path, mode, converter, source: new RelativeBindingSource (RelativeBindingSourceMode.FindAncestor, typeof (FilePicker)));
        }

        private void InitializeComponent ()
        {
            // One instance of each converter is shared by every binding below and also registered
            // in Resources.
            var inverseBooleanConverter = new InverseBooleanConverter ();
            var allTrueConverter = new AllTrueConverter ();
            var isNotNullBooleanConverter = new IsNotNullBooleanConverter ();
            var isNullBooleanConverter = new IsNullBooleanConverter ();
            var stringIsNullBooleanConverter = new StringIsNullBooleanConverter ();
            var fileIconConverter = new FileIconConverter ();

            // The picker is itself a StackLayout, and zero spacing lets its four parts sit flush
            // against each other.
            Spacing = 0;
            // ResourceDictionary.Add throws on a duplicate key, so InitializeComponent must run
            // only once per instance.
            Resources.Add ("InverseBooleanConverter", inverseBooleanConverter);
            Resources.Add ("AllTrueConverter", allTrueConverter);
            Resources.Add ("IsNotNullBooleanConverter", isNotNullBooleanConverter);
            Resources.Add ("IsNullBooleanConverter", isNullBooleanConverter);
            Resources.Add ("StringIsNullBooleanConverter", stringIsNullBooleanConverter);
            Resources.Add ("FileIconConverter", fileIconConverter);

            // Caption and editor
            var contentLayout = new StackLayout
            {
                Padding = new Thickness (0),
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };
            // Only the caption-and-frame block takes ControlColor. The busy bar and the validation
            // lists keep the picker's own background.
            contentLayout.SetBinding (VisualElement.BackgroundColorProperty, FromPicker ("ControlColor"));

            var captionLayout = new StackLayout
            {
                Padding = new Thickness (0),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };
            // The caption row's alignment is bound rather than fixed, so the picker can move its
            // caption left, right or centre.
            captionLayout.SetBinding (View.HorizontalOptionsProperty, FromPicker ("CaptionHorizontalOption"));
            // Caption visibility is derived from Caption through StringIsNullBooleanConverter
            // rather than bound to a flag.
            captionLayout.SetBinding (VisualElement.IsVisibleProperty, FromPicker ("Caption", stringIsNullBooleanConverter));
            // The tap recognizer sits on the whole caption row, so a tap on the caption text or on
            // the help icon raises Info_Click.
            var captionTap = new TapGestureRecognizer ();
            captionTap.Tapped += Info_Click;
            captionLayout.GestureRecognizers.Add (captionTap);

            var captionLabel = new SPMLabel ();
            // Thickness (1, 2, 0, 2) means left 1, top 2, right 0 and bottom 2.
            captionLabel.SetValue (Label.PaddingProperty, new Thickness (1, 2, 0, 2));
            captionLabel.SetBinding (SPMLabel.TextProperty, FromPicker ("Caption"));
            captionLabel.SetBinding (Label.TextColorProperty, FromPicker ("CaptionColor"));
            captionLabel.SetBinding (Label.FontSizeProperty, FromPicker ("CaptionFontSize"));
            captionLabel.SetBinding (Label.FontAttributesProperty, FromPicker ("CaptionFontAttributes"));
            captionLayout.Children.Add (captionLabel);

            var helpLabel = new SPMLabel ();
            // The help label shows a font icon rather than text. It shares CaptionFontSize with
            // the caption so both stay the same size.
            helpLabel.SetValue (SPMLabel.IconProperty, IconFontCode.Help);
            helpLabel.SetValue (Label.PaddingProperty, new Thickness (1, 0));
            helpLabel.SetBinding (Label.FontSizeProperty, FromPicker ("CaptionFontSize"));
            // A dynamic resource, unlike SetValue, makes the colour follow a later change to
            // "SecondaryColor" in the resource dictionaries.
            helpLabel.SetDynamicResource (Label.TextColorProperty, "SecondaryColor");
            // The help icon's visibility is derived from HelpText with the same converter the
            // caption uses.
            helpLabel.SetBinding (VisualElement.IsVisibleProperty, FromPicker ("HelpText", stringIsNullBooleanConverter));
            captionLayout.Children.Add (helpLabel);

            contentLayout.Children.Add (captionLayout);

            // Square corners and no shadow. BorderColor and BackgroundColor are bound next.
            var frame = new Frame
            {
                Padding = new Thickness (0),
                CornerRadius = 0,
                HasShadow = false
            };
            frame.SetBinding (Frame.BorderColorProperty, FromPicker ("BorderColor"));
            frame.SetBinding (VisualElement.BackgroundColorProperty, FromPicker ("BackgroundColor"));
            // A setter whose Value is a binding applies that binding while the trigger is active,
            // so the frame tracks DisabledBackgroundColor. When the trigger stops, the frame
            // returns to its BackgroundColor binding.
            frame.Triggers.Add (new DataTrigger (typeof (Frame))
            {
                Binding = FromPicker ("Enabled"),
                Value = "False",
                Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = FromPicker ("DisabledBackgroundColor") } }
            });
            // This trigger sets the same property as the Enabled trigger, so a picker that is both
            // disabled and read-only gets one colour, not two.
            frame.Triggers.Add (new DataTrigger (typeof (Frame))
            {
                Binding = FromPicker ("ReadOnly"),
                Value = "True",
                Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = FromPicker ("DisabledBackgroundColor") } }
            });

            // The row's fixed height of 40 matches the 40-unit height given to each button below.
            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Padding = new Thickness (0),
                Spacing = 0
            };

            // Name editor
            EditEntry = new BaseEntry
            {
                StyleId = "EditEntry",
                Keyboard = Keyboard.Text,
                FontFamily = "AppFont",
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof (BaseEntry)),
                Margin = new Thickness (8, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The entry shows when EditMode is true, and the file button shows when it is false.
            // Exactly one of the two fills the row's stretching slot.
            EditEntry.SetBinding (VisualElement.IsVisibleProperty, FromPicker ("EditMode"));
            // TwoWay mode writes typed text back to the picker's EditableText, not only from it.
            EditEntry.SetBinding (Entry.TextProperty, FromPicker ("EditableText", mode: BindingMode.TwoWay));
            EditEntry.SetBinding (Entry.TextColorProperty, FromPicker ("TextColor"));
            // Focus handlers are attached once, here, for the whole life of the entry.
            EditEntry.Focused += EditEntry_Focused;
            EditEntry.Unfocused += EditEntry_Unfocused;
            rowLayout.Children.Add (EditEntry);

            // File button
            var fileButton = new SPButton ();
            // The file button uses the inverse of the entry's binding, so switching EditMode swaps
            // the two.
            fileButton.SetBinding (VisualElement.IsVisibleProperty, FromPicker ("EditMode", inverseBooleanConverter));
            fileButton.SetValue (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            // The d suffix supplies a double, the type these height, width and spacing properties
            // hold.
            fileButton.SetValue (SPButton.HeightRequestProperty, 40d);
            fileButton.Clicked += File_Clicked;
            // The button's enabled state and fileNameLabel's visibility share the same File
            // binding and converter, so they switch together.
            fileButton.SetBinding (SPButton.IsEnabledProperty, FromPicker ("File", isNotNullBooleanConverter));
            fileButton.SetValue (SPButton.AlignmentProperty, (TextAlignment?) TextAlignment.Start);
            fileButton.SetValue (SPButton.ColorProperty, Color.Transparent);
            fileButton.SetValue (SPButton.ContentPaddingProperty, new Thickness (0));
            fileButton.SetValue (StackLayout.SpacingProperty, 0d);
            fileButton.SetValue (SPButton.TextBeginProperty, true);
            fileButton.SetValue (SPButton.TextIconSpacingProperty, 0d);

            var fileContent = new StackLayout
            {
                Padding = new Thickness (10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var fileIcon = new SvgCachedImage ();
            fileIcon.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            fileIcon.SetBinding (VisualElement.IsVisibleProperty, FromPicker ("ShowFileImage"));
            // InputTransparent lets a tap on the icon reach the file button underneath.
            fileIcon.SetValue (VisualElement.InputTransparentProperty, true);
            fileIcon.SetValue (FFImageLoading.Forms.CachedImage.BitmapOptimizationsProperty, (bool?) true);
            // The icon source is derived from the file's name through FileIconConverter. OneWay is
            // explicit because the image never writes back.
            fileIcon.SetBinding (FFImageLoading.Forms.CachedImage.SourceProperty, FromPicker ("File.Name", fileIconConverter, BindingMode.OneWay));
            fileIcon.SetValue (VisualElement.HeightRequestProperty, 20d);
            fileIcon.SetValue (VisualElement.WidthRequestProperty, 20d);
            fileContent.Children.Add (fileIcon);

            var fileNameLabel = new SPMLabel ();
            fileNameLabel.SetValue (View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
            fileNameLabel.SetValue (Label.VerticalTextAlignmentProperty, TextAlignment.Center);
            // The file-name label and the placeholder label both show Text. Their visibility comes
            // from File through the NotNull and Null converters, and only their colours differ:
            // bound TextColor versus the "PlaceholderColor" resource.
            fileNameLabel.SetBinding (VisualElement.IsVisibleProperty, FromPicker ("File", isNotNullBooleanConverter));
            fileNameLabel.SetBinding (SPMLabel.TextProperty, FromPicker ("Text"));
            fileNameLabel.SetBinding (Label.TextColorProperty, FromPicker ("TextColor"));
            // Font size is bound to FontSize_Normal on Constants.Current, not to the picker, so it
            // follows that shared setting.
            fileNameLabel.SetBinding (Label.FontSizeProperty, new Binding ("FontSize_Normal", source: Constants.Current));
            fileContent.Children.Add (fileNameLabel);

            var placeholderLabel = new SPMLabel ();
            placeholderLabel.SetValue (View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
            placeholderLabel.SetValue (Label.VerticalTextAlignmentProperty, TextAlignment.Center);
            placeholderLabel.SetBinding (VisualElement.IsVisibleProperty, FromPicker ("File", isNullBooleanConverter));
            placeholderLabel.SetBinding (SPMLabel.TextProperty, FromPicker ("Text"));
            placeholderLabel.SetDynamicResource (Label.TextColorProperty, "PlaceholderColor");
            placeholderLabel.SetBinding (Label.FontSizeProperty, new Binding ("FontSize_Normal", source: Constants.Current));
            fileContent.Children.Add (placeholderLabel);

            fileButton.SetValue (SPButton.ContentProperty, fileContent);
            rowLayout.Children.Add (fileButton);

            // Attachment button
            var attachmentButton = new SPButton ();
            attachmentButton.SetValue (SPButton.HeightRequestProperty, 40d);
            attachmentButton.SetValue (SPButton.WidthRequestProperty, 40d);
            attachmentButton.Clicked += Attachment_Clicked;
            attachmentButton.SetBinding (SPButton.IconColorProperty, FromPicker ("TextColor"));
            attachmentButton.SetValue (SPButton.ColorProperty, Color.Transparent);
            attachmentButton.SetValue (SPButton.ContentPaddingProperty, new Thickness (0));
            attachmentButton.SetValue (SPButton.TextIconSpacingProperty, 0d);
            attachmentButton.SetValue (SPButton.IconProperty, IconFontCode.Attachment);
            // The attachment button takes ClearButtonVisible through the inverse converter, while
            // the clear and edit buttons take it directly. The attachment and camera buttons
            // therefore depend on the opposite value of that flag from the clear and edit buttons.
            attachmentButton.SetBinding (VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = allTrueConverter,
                Bindings =
                {
                    FromPicker ("ClearButtonVisible", inverseBooleanConverter),
                    FromPicker ("Enabled"),
                    FromPicker ("ReadOnly", inverseBooleanConverter)
                }
            });
            rowLayout.Children.Add (attachmentButton);

            // Camera button
            var cameraButton = new SPButton ();
            cameraButton.SetValue (SPButton.HeightRequestProperty, 40d);
            cameraButton.SetValue (SPButton.WidthRequestProperty, 40d);
            cameraButton.Clicked += Camera_Clicked;
            cameraButton.SetBinding (SPButton.IconColorProperty, FromPicker ("TextColor"));
            cameraButton.SetValue (SPButton.ColorProperty, Color.Transparent);
            cameraButton.SetValue (SPButton.ContentPaddingProperty, new Thickness (0));
            cameraButton.SetValue (SPButton.TextIconSpacingProperty, 0d);
            cameraButton.SetValue (SPButton.IconProperty, IconFontCode.Camera);
            // The camera button's inputs repeat the attachment button's, plus CameraAllowed, so
            // the camera can be turned off without hiding the attachment button.
            cameraButton.SetBinding (VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = allTrueConverter,
                Bindings =
                {
                    FromPicker ("ClearButtonVisible", inverseBooleanConverter),
                    FromPicker ("Enabled"),
                    FromPicker ("ReadOnly", inverseBooleanConverter),
                    FromPicker ("CameraAllowed")
                }
            });
            rowLayout.Children.Add (cameraButton);

            // Edit button
            var editButton = new SPButton ();
            editButton.SetValue (SPButton.HeightRequestProperty, 40d);
            editButton.SetValue (SPButton.WidthRequestProperty, 40d);
            // IgnoreFocus is set on the edit and clear buttons only.
            editButton.SetValue (SPButton.IgnoreFocusProperty, true);
            editButton.Clicked += Edit_Clicked;
            editButton.SetBinding (SPButton.IconColorProperty, FromPicker ("TextColor"));
            editButton.SetValue (SPButton.ColorProperty, Color.Transparent);
            editButton.SetValue (SPButton.ContentPaddingProperty, new Thickness (0));
            editButton.SetValue (SPButton.TextIconSpacingProperty, 0d);
            editButton.SetValue (SPButton.IconProperty, IconFontCode.Pen);
            // The edit button also needs EditMode to be false, so it disappears once the entry it
            // opens is showing.
            editButton.SetBinding (VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = allTrueConverter,
                Bindings =
                {
                    FromPicker ("ClearButtonVisible"),
                    FromPicker ("Enabled"),
                    FromPicker ("ReadOnly", inverseBooleanConverter),
                    FromPicker ("EditMode", inverseBooleanConverter)
                }
            });
            rowLayout.Children.Add (editButton);

            // Clear button
            var clearButton = new SPButton ();
            clearButton.SetValue (SPButton.HeightRequestProperty, 40d);
            clearButton.SetValue (SPButton.WidthRequestProperty, 40d);
            clearButton.SetValue (SPButton.IgnoreFocusProperty, true);
            clearButton.Clicked += Clear_Clicked;
            clearButton.SetBinding (SPButton.IconColorProperty, FromPicker ("TextColor"));
            clearButton.SetValue (SPButton.ColorProperty, Color.Transparent);
            clearButton.SetValue (SPButton.ContentPaddingProperty, new Thickness (0));
            clearButton.SetValue (SPButton.TextIconSpacingProperty, 0d);
            clearButton.SetValue (SPButton.IconProperty, IconFontCode.Delete);
            // The clear button's inputs match the edit button's except for EditMode, so it stays
            // visible while the name is being edited.
            clearButton.SetBinding (VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = allTrueConverter,
                Bindings =
                {
                    FromPicker ("ClearButtonVisible"),
                    FromPicker ("Enabled"),
                    FromPicker ("ReadOnly", inverseBooleanConverter)
                }
            });
            rowLayout.Children.Add (clearButton);

            // The row is filled first and then placed in the frame, and the frame goes under the
            // caption row in contentLayout.
            frame.Content = rowLayout;
            contentLayout.Children.Add (frame);
            // The order of the Children.Add calls sets the vertical order: input block, busy bar,
            // warnings, then errors.
            Children.Add (contentLayout);

            // Busy indicator
            var shimmerLayout = new StackLayout
            {
                Padding = new Thickness (0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1
            };

            var shimmer = new SfShimmer ();
            // IsActive and IsVisible share the IsBusy binding, so the animation runs only while
            // the bar is shown.
            shimmer.SetBinding (SfShimmer.IsActiveProperty, FromPicker ("IsBusy"));
            shimmer.SetBinding (VisualElement.IsVisibleProperty, FromPicker ("IsBusy"));
            shimmer.SetValue (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            // The shimmer's sweep length is set here as 1200.
            shimmer.SetValue (SfShimmer.AnimationDurationProperty, 1200d);
            shimmer.SetValue (SfShimmer.TypeProperty, ShimmerTypes.Custom);
            // Both shimmer colours are dynamic resources, so they follow a theme change at
            // runtime.
            shimmer.SetDynamicResource (SfShimmer.ColorProperty, "LightColor");
            shimmer.SetDynamicResource (SfShimmer.WaveColorProperty, "PrimaryColor");

            // The custom view is a one-cell grid holding a single ShimmerView, also one unit high,
            // to match the bar.
            var shimmerGrid = new Grid { Padding = new Thickness (0) };
            var shimmerView = new ShimmerView ();
            shimmerView.SetValue (Grid.ColumnProperty, 0);
            shimmerView.SetValue (Grid.RowProperty, 0);
            shimmerView.SetValue (VisualElement.IsVisibleProperty, true);
            shimmerView.SetValue (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            shimmerView.SetValue (VisualElement.HeightRequestProperty, 1d);
            shimmerGrid.Children.Add (shimmerView);
            shimmer.SetValue (SfShimmer.CustomViewProperty, shimmerGrid);

            shimmerLayout.Children.Add (shimmer);
            Children.Add (shimmerLayout);

            // Validation warnings
            var warningsLayout = new StackLayout
            {
                Padding = new Thickness (0),
                Spacing = 2
            };
            // BindableLayout fills this layout's children from ValidationWarnings and refreshes
            // them when the collection changes.
            warningsLayout.SetBinding (BindableLayout.ItemsSourceProperty, FromPicker ("ValidationWarnings"));
            Children.Add (warningsLayout);

            // Validation errors
            var errorsLayout = new StackLayout
            {
                Padding = new Thickness (0),
                Spacing = 2
            };
            // Errors get their own list, placed below the warnings, bound to ValidationErrors the
            // same way.
            errorsLayout.SetBinding (BindableLayout.ItemsSourceProperty, FromPicker ("ValidationErrors"));
            Children.Add (errorsLayout);
        }
    }
}
