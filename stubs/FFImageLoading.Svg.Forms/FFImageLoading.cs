// Stand-in for FFImageLoading (core, Forms and Svg.Forms; XAML assembly FFImageLoading.Svg.Forms):
// CachedImage/SvgCachedImage are views that keep their Source and settings, SvgImageSource is a
// Xamarin.Forms ImageSource that keeps the resource name or address it was made from, and
// ImageService keeps its configuration. Nothing is downloaded, decoded or drawn, so Success is
// never raised.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Config;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Configuration Config { get; private set; } = new Configuration();

        public void Initialize(Configuration configuration) => Config = configuration;

        public Task InvalidateCacheAsync(CacheType cacheType) => Task.CompletedTask;
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public HttpClient HttpClient { get; set; }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType { All, Memory, Disk, None }
}

namespace FFImageLoading.Work
{
    public class ImageInformation
    {
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null);

        [TypeConverter(typeof(ImageSourceStringConverter))]
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public static readonly BindableProperty BitmapOptimizationsProperty =
            BindableProperty.Create(nameof(BitmapOptimizations), typeof(bool?), typeof(CachedImage), null);

        public bool? BitmapOptimizations
        {
            get => (bool?)GetValue(BitmapOptimizationsProperty);
            set => SetValue(BitmapOptimizationsProperty, value);
        }

        public Aspect Aspect { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public CacheType CacheType { get; set; }
        public bool FadeAnimationForCachedImages { get; set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
    }

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation) => ImageInformation = imageInformation;

            public ImageInformation ImageInformation { get; }
        }
    }

    /// <summary>Turns a Source string from XAML into an image source: "resource://NAME" is an
    /// embedded SVG, another absolute address a download (an SVG one when it ends in .svg), anything
    /// else a file.</summary>
    public class ImageSourceStringConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            if (value.StartsWith("resource://", StringComparison.OrdinalIgnoreCase))
                return SvgImageSource.FromResource(value.Substring("resource://".Length));
            if (Uri.TryCreate(value, UriKind.Absolute, out var uri) && uri.Scheme != "file")
                return uri.AbsolutePath.EndsWith(".svg", StringComparison.OrdinalIgnoreCase) ? SvgImageSource.FromUri(uri) : ImageSource.FromUri(uri);
            return ImageSource.FromFile(value);
        }
    }
}

namespace FFImageLoading.Svg.Forms
{
    using FFImageLoading.Forms;

    public class SvgCachedImage : CachedImage
    {
    }

    public class SvgImageSource : ImageSource
    {
        SvgImageSource(string resource, Uri uri)
        {
            Resource = resource;
            Uri = uri;
        }

        /// <summary>The embedded resource name, when made by FromResource.</summary>
        public string Resource { get; }

        /// <summary>The address, when made by FromUri.</summary>
        public Uri Uri { get; }

        public override bool IsEmpty => Resource == null && Uri == null;

        public static SvgImageSource FromResource(string resource) => new SvgImageSource(resource, null);

        public static new SvgImageSource FromUri(Uri uri) => new SvgImageSource(null, uri);

        public override string ToString() => Resource ?? Uri?.ToString();
    }
}
