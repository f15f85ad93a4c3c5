/*
 * Shows an image and works out its display size from the loaded image's pixel dimensions, the
 * screen density, the MaxWidth and MaxHeight limits and the width the layout gives the control.
 * The result is written to ImageHeight and ImageWidth. Image_Success stores the original pixel
 * size and calls ScaleImage. Each property-changed callback and OnSizeAllocated also call
 * ScaleImage, so the size is recomputed whenever one of its inputs changes. A tap opens a centred
 * popup with the image in an editor whose toolbar is hidden, plus a close button.
 */
#pragma warning disable CA1416 // Validate platform compatibility

using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using WelsaNia.Resources;
using WelsaNia.Tools;
using Syncfusion.SfImageEditor.XForms;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageView : ContentView
    {
        /// <summary>
        /// A new source reruns ScaleImage at once, but OriginalHeight and OriginalWidth still hold
        /// the previous image's size until Image_Success fires for the new one.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ImageView), default(ImageSource), BindingMode.TwoWay, null, ImageSource_PropertyChanged);

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public static readonly BindableProperty MaxHeightProperty = BindableProperty.Create(nameof(MaxHeight), typeof(int), typeof(ImageView), default(int), BindingMode.TwoWay, null, MaxHeight_PropertyChanged);

        public int MaxHeight
        {
            get => (int)GetValue(MaxHeightProperty);
            set => SetValue(MaxHeightProperty, value);
        }

        public static readonly BindableProperty MaxWidthProperty = BindableProperty.Create(nameof(MaxWidth), typeof(int), typeof(ImageView), default(int), BindingMode.TwoWay, null, MaxWidth_PropertyChanged);

        public int MaxWidth
        {
            get => (int)GetValue(MaxWidthProperty);
            set => SetValue(MaxWidthProperty, value);
        }

        /// <summary>
        /// ImageHeight and ImageWidth are outputs that ScaleImage overwrites. They have no change
        /// callback, so setting them from outside does not rescale and lasts only until the next
        /// scaling pass.
        /// </summary>
        public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create(nameof(ImageHeight), typeof(int), typeof(ImageView), default(int), BindingMode.TwoWay);

        public int ImageHeight
        {
            get => (int)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public static readonly BindableProperty ImageWidthProperty = BindableProperty.Create(nameof(ImageWidth), typeof(int), typeof(ImageView), default(int), BindingMode.TwoWay);

        public int ImageWidth
        {
            get => (int)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        /// <summary>
        /// Defaults to true. When false, Image_Click returns at once and no popup opens.
        /// </summary>
        public static readonly BindableProperty ShowPopupProperty = BindableProperty.Create(nameof(ShowPopup), typeof(bool), typeof(ImageView), true, BindingMode.TwoWay, null);

        public bool ShowPopup
        {
            get => (bool)GetValue(ShowPopupProperty);
            set => SetValue(ShowPopupProperty, value);
        }

        /// <summary>
        /// Defaults to true. When MaxWidth is not set, this stretches or shrinks the image to the
        /// layout width, even beyond its density-adjusted size.
        /// </summary>
        public static readonly BindableProperty ScaleOverImageSizeProperty = BindableProperty.Create(nameof(ScaleOverImageSize), typeof(bool), typeof(ImageView), true, BindingMode.TwoWay, null, ScaleOverImageSize_PropertyChanged);

        public bool ScaleOverImageSize
        {
            get => (bool)GetValue(ScaleOverImageSizeProperty);
            set => SetValue(ScaleOverImageSizeProperty, value);
        }

        /// <summary>
        /// These are pixel sizes from the loader and stay zero until the first successful load, so
        /// until then ScaleImage takes its -1 path.
        /// </summary>
        public int OriginalHeight { get; private set; }

        public int OriginalWidth { get; private set; }

        private void Image_Success(object sender, CachedImageEvents.SuccessEventArgs e)
        {
            OriginalHeight = e.ImageInformation.OriginalHeight;
            OriginalWidth = e.ImageInformation.OriginalWidth;
            ScaleImage();
        }

        /// <summary>
        /// Holds the last layout width from OnSizeAllocated. It is used as the width limit only
        /// when MaxWidth is zero or negative.
        /// </summary>
        public int CalculatedWidth { get; set; }

        private void ScaleImage()
        {
            if (ImageSource != null && OriginalHeight > 0 && OriginalWidth > 0)
            {
#pragma warning disable CA1416 // Validate platform compatibility
                // Converts pixels to device-independent units. For example, 800 px at density 2
                // gives 400.
                int DesiredHeight = Convert.ToInt32(OriginalHeight / DeviceDisplayInfo.Current.DisplayInfo.Density);
                int DesiredWidth = Convert.ToInt32(OriginalWidth / DeviceDisplayInfo.Current.DisplayInfo.Density);
                // Height-to-width ratio used to keep the aspect ratio whenever one side is
                // clamped. For example, 800 / 1200 ≈ 0.667.
                double scale = Convert.ToDouble(OriginalHeight) / Convert.ToDouble(OriginalWidth);
                // This is the effective width limit: MaxWidth if it is positive, otherwise the
                // layout width.
                int calculatedWidth = MaxWidth > 0 ? MaxWidth : Convert.ToInt32(CalculatedWidth);
                // Example: a 1200x800 px image at density 2 gives 600x400. With a layout width of
                // 300, the width becomes 300 and the height becomes 300 × 0.667 = 200.
                if (MaxWidth <= 0 && ScaleOverImageSize)
                {
                    DesiredWidth = Convert.ToInt32(CalculatedWidth);
                    DesiredHeight = Convert.ToInt32(DesiredWidth * scale);
                }

                //max height and width is set
                if (MaxHeight > 0 && calculatedWidth > 0)
                {
                    // Height is clamped first, then width. The width clamp can only lower the
                    // height again, so the result fits both limits. Continuing the example with
                    // MaxHeight 150: height becomes 150 and width 150 / 0.667 = 225. Since 225 ≤
                    // 300, the result stays 225x150.
                    if (DesiredHeight > MaxHeight)
                    {
                        DesiredHeight = MaxHeight;
                        DesiredWidth = Convert.ToInt32(DesiredHeight / scale);
                    }

                    if (DesiredWidth > calculatedWidth)
                    {
                        DesiredWidth = calculatedWidth;
                        DesiredHeight = Convert.ToInt32(DesiredWidth * scale);
                    }
                }
                //only max height is set
                else if (MaxHeight > 0)
                {
                    if (DesiredHeight > MaxHeight)
                    {
                        DesiredHeight = MaxHeight;
                        DesiredWidth = Convert.ToInt32(DesiredHeight / scale);
                    }
                }
                //only width is set
                else if (calculatedWidth > 0)
                {
                    if (DesiredWidth > calculatedWidth)
                    {
                        DesiredWidth = calculatedWidth;
                        DesiredHeight = Convert.ToInt32(DesiredWidth * scale);
                    }
                }
                //no max set
                else
                {
                    // With no height limit and no usable width, both outputs are set to -1 instead
                    // of a size.
                    DesiredWidth = -1;
                    DesiredHeight = -1;
                }

               
                ImageHeight = DesiredHeight;
                ImageWidth = DesiredWidth;
#pragma warning restore CA1416 // Validate platform compatibility

                return;
            }
            // Reached when there is no source or no original size has been reported yet.
            ImageHeight = -1;
            ImageWidth = -1;
        }

        private void Image_Click(object sender, EventArgs e)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            if (!ShowPopup) return;

            // Sizes the popup to the display width minus 60, keeping the aspect ratio of the
            // scaled image. For example, with a display width of 420 and a 225x150 image, (360 /
            // 225) × 150 = 240, and the grid requests 250 to cover the 5-unit padding above and
            // below.
            var height = ((DeviceDisplayInfo.Current.Width - 60d) / ImageWidth) * ImageHeight;

            var grid = new Grid()
            {
                Padding = new Thickness(5),
                RowSpacing = 0,
                HeightRequest = height + 10
            };
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            var imageEditor = new SfImageEditor()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                PanningMode = PanningMode.Reset
            };
            imageEditor.ToolbarSettings.IsVisible = false;
            
            // Only URI sources are fetched by hand, and only when custom cookies exist. The bytes
            // are downloaded through the custom client handler instead of letting the editor load
            // the URI itself.
            if (ImageSource is UriImageSource uriImageSouce && Constants.Current.CustomCookies != null && Constants.Current.CustomCookies.Count > 0)
            {
                // The download runs off the UI thread, and the popup is shown before it finishes,
                // so the editor starts empty. The source is then assigned on the main thread,
                // because UI elements must be changed there.
                Task.Run(async () =>
                {
                    var handler = new Web.HmacAndBearerAwareHttpClientHandler();
                    var httpClient = new HttpClient(handler);
                    var bytes = await httpClient.GetByteArrayAsync(uriImageSouce.Uri);

                    Device.BeginInvokeOnMainThread(() => 
                    {
                        // The byte array is wrapped in a new MemoryStream each time the factory is
                        // called.
                        imageEditor.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
                    });
                });
            }
            else 
            {
                imageEditor.Source = ImageSource;
            }

            var closeImage = new SvgCachedImage()
            {
                BitmapOptimizations = true,
                HeightRequest = 28,
                WidthRequest = 28,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Source = ImageSourceManager.Current.FromResource("Close.svg")
            };
            var closeGesture = new TapGestureRecognizer();
            // Tapping the close icon dismisses the popup.
            closeGesture.Tapped += (o, ev) => Popup.Dismiss();
            closeImage.GestureRecognizers.Add(closeGesture);

            grid.Children.Add(imageEditor, 0, 0);
            // Both children share the single cell. The close icon is added last so that it is
            // drawn over the editor in the top-right corner.
            grid.Children.Add(closeImage, 0, 0);

            Popup.ShowPopup(grid, Popup.PopupMode.Center);

#pragma warning restore CA1416 // Validate platform compatibility
        }

        public ImageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Layout width feeds CalculatedWidth; rescaling here only happens when MaxWidth is not
        /// set, because otherwise the width in use does not depend on layout.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            CalculatedWidth = Convert.ToInt32(width);
            if (MaxWidth <= 0)
            {
                ScaleImage();
            }
        }

        /// <summary>
        /// Each of the four callbacks only checks that the bindable object is an ImageView and
        /// reruns ScaleImage with the new value already stored.
        /// </summary>
        private static void ImageSource_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ImageView view)
            {
                view.ScaleImage();
            }
        }

        private static void MaxHeight_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ImageView view)
            {
                view.ScaleImage();
            }
        }

        private static void MaxWidth_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ImageView view)
            {
                view.ScaleImage();
            }
        }

        private static void ScaleOverImageSize_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ImageView view)
            {
                view.ScaleImage();
            }
        }
    }
}
