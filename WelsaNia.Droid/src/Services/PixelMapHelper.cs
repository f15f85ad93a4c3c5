/*
 * Converts between Android bitmaps and the shared PixelMap type. GetBytes renders a PixelMap to
 * PNG bytes. GetPixelMap decodes an image stream into a PixelMap one ARGB pixel at a time.
 */
using Android.Graphics;
using Java.Nio;
using WelsaNia.Services;
using WelsaNia.Tools.ImagingLibrary.Entities;
using System.IO;

namespace WelsaNia.Droid.Services
{
    public class PixelMapHelper : IPixelMapHelper
    {
        public byte[] GetBytes(PixelMap pixelMap)
        {
            //convert back to image
            var buf = ByteBuffer.Wrap(pixelMap.ToByteArray());
            // Moves the read position to the start. CopyPixelsFromBuffer needs at least Width ×
            // Height × 4 bytes for an Argb8888 bitmap.
            buf.Rewind();

            var bitmap = Bitmap.CreateBitmap(pixelMap.Width, pixelMap.Height, Bitmap.Config.Argb8888);
            bitmap.CopyPixelsFromBuffer(buf);

            MemoryStream memoryStream = new MemoryStream();

            // PNG is lossless, so the quality argument has no effect on the output.
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, memoryStream);
            memoryStream.Seek(0, SeekOrigin.Begin);

            return memoryStream.ToArray();
        }

        public PixelMap GetPixelMap(Stream stream)
        {
            var bitmapRegionDecoder = BitmapRegionDecoder.NewInstance(stream);

            var bitmap = bitmapRegionDecoder.DecodeRegion(new Rect(0, 0, bitmapRegionDecoder.Width, bitmapRegionDecoder.Height), null);
            var w = bitmap.Width;
            var h = bitmap.Height;


            PixelMap map = new PixelMap(w, h, 1.0, 1.0);

            // The outer loop walks rows (y = i) and the inner loop walks columns (x = ii),
            // matching the map[x, y] indexing.
            for (int i = 0; i < h; i++)
            {
                for (int ii = 0; ii < w; ii++)
                {
                    var pixel = bitmap.GetPixel(ii, i);

                    // GetPixel returns a packed ARGB int. For example, 0x80FF4010 splits into A
                    // 0x80, R 0xFF, G 0x40, B 0x10, by masking each byte and shifting it down.
                    map[ii, i] = new Pixel
                    {
                        B = (byte)(pixel & 0xFF),
                        G = (byte)((pixel & 0xFF00) >> 8),
                        R = (byte)((pixel & 0xFF0000) >> 16),
                        A = (byte)((pixel & 0xFF000000) >> 24)
                    };
                }
            }

            // Frees the decoder's native memory once every pixel has been copied.
            bitmapRegionDecoder.Recycle();

            return map;
        }
    }
}
