// Stand-in for Android.Graphics.BitmapRegionDecoder (Mono.Android): decodes a PNG, JPEG, WebP,
// GIF or BMP image through SkiaSharp and hands out rectangles of it as Bitmaps.
using System;
using System.IO;
using System.Runtime.InteropServices;

using SkiaSharp;

namespace Android.Graphics
{
    public class BitmapRegionDecoder
    {
        private Bitmap image;

        private BitmapRegionDecoder(Bitmap image)
        {
            this.image = image;
        }

        public int Width => Image.Width;

        public int Height => Image.Height;

        private Bitmap Image => image ?? throw new InvalidOperationException("BitmapRegionDecoder is recycled");

        /// <summary>
        /// Reads the whole stream and decodes the image. Throws IOException when it is no image
        /// that can be decoded, as Android does.
        /// </summary>
        public static BitmapRegionDecoder NewInstance(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);

            using (var data = SKData.CreateCopy(bytes.ToArray()))
            using (var codec = SKCodec.Create(data))
            {
                if (codec == null)
                {
                    throw new IOException("Image format not supported");
                }

                var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Premul);
                var pixels = new byte[info.BytesSize];
                var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);

                try
                {
                    var result = codec.GetPixels(info, handle.AddrOfPinnedObject());

                    // An image cut short still decodes the rows that are there, as on Android.
                    if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
                    {
                        throw new IOException("Image could not be decoded: " + result);
                    }
                }
                finally
                {
                    handle.Free();
                }

                return new BitmapRegionDecoder(Bitmap.FromPixels(info.Width, info.Height, pixels));
            }
        }

        /// <summary>
        /// The part of the image inside the rectangle, which must lie within the image and not be
        /// empty. The options are ignored here.
        /// </summary>
        public Bitmap DecodeRegion(Rect rect, BitmapFactory.Options options)
        {
            var source = Image;

            if (rect.Left < 0 || rect.Top < 0 || rect.Right > source.Width || rect.Bottom > source.Height
                || rect.Width() <= 0 || rect.Height() <= 0)
            {
                throw new ArgumentException("rectangle is outside the image");
            }

            var region = Bitmap.CreateBitmap(rect.Width(), rect.Height(), Bitmap.Config.Argb8888);
            var rowLength = rect.Width() * 4;

            for (int y = 0; y < rect.Height(); y++)
            {
                Array.Copy(source.Pixels, (((rect.Top + y) * source.Width) + rect.Left) * 4, region.Pixels, y * rowLength, rowLength);
            }

            return region;
        }

        /// <summary>
        /// Frees the decoded image; later calls other than Recycle throw.
        /// </summary>
        public void Recycle()
        {
            image = null;
        }
    }
}
