/*
 * Tests FileManager.CropImage on pictures drawn in memory with SkiaSharp. One picture shows a
 * light page with a dark square mark and text lines, turned 17 degrees on a dark background; it
 * must come back cut to the page's size, upright, with no background along its borders. The other
 * has light round shapes on a dark gradient, and it must come back as the same bytes. The
 * constructor prepares Xamarin.Forms' DependencyService so the crop code can resolve
 * IPixelMapHelper off the phone. DrawPicture renders and encodes each picture, and Luma turns
 * pixels into the brightness the checks compare.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using WelsaNia.Droid.Services;
using WelsaNia.Services;
using WelsaNia.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// FileManager.CropImage, the first commit's document-edge pipeline, on generated pictures.
    /// </summary>
    public class ImagingTests
    {
        // The page as drawn: 420 x 560, its dark mark 60 x 60 at (30, 30) from its top left corner.
        private const int PageWidth = 420;
        private const int PageHeight = 560;
        private const int MarkOffset = 30;
        private const int MarkSize = 60;

        /// <summary>
        /// xUnit creates a new instance for each test, so this setup runs before every test in the
        /// class.
        /// </summary>
        public ImagingTests()
        {
            // ImagingManager and FileManager fetch IPixelMapHelper from DependencyService, as on the
            // phone. DependencyService.Get needs Device.PlatformServices (it looks up the loaded
            // assemblies); Register does not.
            try
            {
                // The getter throws InvalidOperationException while no Forms start has set the
                // services, so this discarded read only probes for them.
                _ = Device.PlatformServices;
            }
            catch (InvalidOperationException)
            {
                // The fallback is installed only in that case, so services that another test in
                // the same process has already set are kept.
                Device.PlatformServices = new HeadlessPlatformServices();
            }

            // Maps the interface to the Android PixelMapHelper, so the crop code resolves it as it
            // would on the phone.
            DependencyService.Register<IPixelMapHelper, PixelMapHelper>();
        }

        [Fact]
        public void CropImageStraightensALightPageOnADarkBackground()
        {
            // The page is centred on the 1000 x 750 picture: move to its centre (500, 375), turn,
            // then go back half the page (210, 280). The page's centre therefore lands on the
            // picture's centre.
            var picture = DrawPicture(1000, 750, canvas =>
            {
                canvas.Clear(new SKColor(45, 40, 38));
                canvas.Translate(500, 375);
                canvas.RotateDegrees(17);
                canvas.Translate(-PageWidth / 2, -PageHeight / 2);

                // Paper has a luma of about 232, ink about 33 and the grey lines about 70. The
                // checks below tell them apart with thresholds of 180 and 100.
                using (var paper = new SKPaint { Color = new SKColor(235, 232, 225), IsAntialias = true })
                using (var ink = new SKPaint { Color = new SKColor(30, 30, 60), IsAntialias = true })
                using (var text = new SKPaint { Color = new SKColor(70, 70, 70), IsAntialias = true, StrokeWidth = 3 })
                {
                    canvas.DrawRect(0, 0, PageWidth, PageHeight, paper);
                    canvas.DrawRect(MarkOffset, MarkOffset, MarkSize, MarkSize, ink);

                    // Eight lines are drawn, at y 180, 220, ... 460. All of them lie below row
                    // 150, so the mark scan never meets them.
                    for (int y = 180; y < 500; y += 40)
                    {
                        canvas.DrawLine(60, y, 360, y, text);
                    }
                }
            }, SKEncodedImageFormat.Jpeg);

            var result = FileManager.CropImage(picture);

            // Different content proves that a crop took place rather than the input being handed
            // back.
            Assert.NotEqual(picture, result);

            using (var page = SKBitmap.Decode(result))
            {
                Assert.NotNull(page);

                // The page's own size, give or take the edge found on the 40% copy.
                Assert.InRange(page.Width, PageWidth - 20, PageWidth + 10);
                Assert.InRange(page.Height, PageHeight - 20, PageHeight + 10);

                // No dark background left: every pixel 8 px inside the border is paper.
                for (int x = 8; x < page.Width - 8; x++)
                {
                    Assert.True(Luma(page.GetPixel(x, 8)) > 180, $"top border at x {x}");
                    // Row Height - 9 is 8 rows in from the bottom, mirroring row 8 from the top;
                    // the same holds for column Width - 9 below.
                    Assert.True(Luma(page.GetPixel(x, page.Height - 9)) > 180, $"bottom border at x {x}");
                }

                for (int y = 8; y < page.Height - 8; y++)
                {
                    Assert.True(Luma(page.GetPixel(8, y)) > 180, $"left border at y {y}");
                    Assert.True(Luma(page.GetPixel(page.Width - 9, y)) > 180, $"right border at y {y}");
                }

                // The mark is back in the top left corner and upright: its dark pixels fill their
                // bounding box (turned by 17 degrees they would fill two thirds of it). The text
                // lines start further down.
                int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1, dark = 0;

                // Only the top 150 rows of the left half are scanned: this holds the mark (30 to
                // 90) and none of the text.
                for (int y = 0; y < 150; y++)
                {
                    for (int x = 0; x < page.Width / 2; x++)
                    {
                        // Below 100 catches the ink (about 33) and not the paper (about 232).
                        if (Luma(page.GetPixel(x, y)) < 100)
                        {
                            dark++;
                            left = Math.Min(left, x);
                            right = Math.Max(right, x);
                            top = Math.Min(top, y);
                            bottom = Math.Max(bottom, y);
                        }
                    }
                }

                Assert.InRange(left, MarkOffset - 6, MarkOffset + 6);
                Assert.InRange(top, MarkOffset - 6, MarkOffset + 6);
                Assert.InRange(right - left + 1, MarkSize - 6, MarkSize + 6);
                Assert.InRange(bottom - top + 1, MarkSize - 6, MarkSize + 6);
                // A 60 px square turned 17 degrees has a box about 60 × (cos 17° + sin 17°) ≈ 75
                // px wide. 3600 / 5610 gives a fill of about 64%, well under 90%.
                Assert.True(dark > 0.9 * (right - left + 1) * (bottom - top + 1), $"{dark} dark pixels in the mark's box");
            }
        }

        [Fact]
        public void CropImageReturnsAPictureWithoutPageUnchanged()
        {
            // A dark radial gradient with a light circle and a light oval: the picture has light
            // areas but nothing shaped like a page.
            var picture = DrawPicture(800, 600, canvas =>
            {
                using (var shader = SKShader.CreateRadialGradient(new SKPoint(400, 300), 500, new[] { new SKColor(90, 80, 70), new SKColor(20, 20, 25) }, SKShaderTileMode.Clamp))
                using (var background = new SKPaint { Shader = shader })
                using (var light = new SKPaint { Color = new SKColor(200, 190, 170), IsAntialias = true })
                {
                    canvas.DrawRect(0, 0, 800, 600, background);
                    canvas.DrawCircle(300, 280, 120, light);
                    canvas.DrawOval(new SKRect(520, 120, 720, 260), light);
                }
            }, SKEncodedImageFormat.Png);

            var result = FileManager.CropImage(picture);

            // Equal content means CropImage handed the input back as it was.
            Assert.Equal(picture, result);
        }

        /// <summary>
        /// Draws on a raster surface of the given size and encodes it. Quality 90 matters only for
        /// lossy JPEG, which is one reason the first test checks with ranges and thresholds.
        /// </summary>
        private static byte[] DrawPicture(int width, int height, Action<SKCanvas> draw, SKEncodedImageFormat format)
        {
            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            {
                draw(surface.Canvas);

                using (var image = surface.Snapshot())
                using (var data = image.Encode(format, 90))
                {
                    // ToArray copies the encoded bytes out before the SKData is disposed.
                    return data.ToArray();
                }
            }
        }

        private static double Luma(SKColor color)
        {
            // Rec. 601 weights on 0 to 255 channels, so the result also lies between 0 and 255.
            return (0.299 * color.Red) + (0.587 * color.Green) + (0.114 * color.Blue);
        }

        /// <summary>
        /// Used only when no headless Forms start has set Device.PlatformServices: enough for
        /// DependencyService, nothing else.
        /// </summary>
        private class HeadlessPlatformServices : IPlatformServices
        {
            /// <summary>
            /// Together with BeginInvokeOnMainThread running the action inline, any work sent to
            /// the main thread runs at once on the calling thread.
            /// </summary>
            public bool IsInvokeRequired => false;

            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => action();

            /// <summary>
            /// The one member DependencyService.Get needs, to search the loaded assemblies.
            /// </summary>
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            /// <summary>
            /// The other members throw NotSupportedException, so any use beyond DependencyService
            /// fails at once.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();

            public string GetHash(string input) => throw new NotSupportedException();

            public string GetMD5Hash(string input) => throw new NotSupportedException();

            public Color GetNamedColor(string name) => throw new NotSupportedException();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => throw new NotSupportedException();

            public void QuitApplication() => throw new NotSupportedException();

            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        }
    }
}
