using System;
using System.Collections.Generic;
using System.Linq;

using WelsaNia.Tools.ImagingLibrary.Entities;
using WelsaNia.Tools.ImagingLibrary.Enums;

namespace WelsaNia.Tools.ImagingLibrary.Filters.ComplexFilters
{
    /// <summary>
    /// Finds the blobs of an image: groups of object pixels (any pixel that is not black) that
    /// touch each other, diagonals included. The image itself is left as it is.
    /// </summary>
    public class BlobCounter : FilterBase
    {
        /// <summary>
        /// Blob id of each pixel, row by row; 0 is the background.
        /// </summary>
        private int[] objectLabels;

        private int imageWidth;

        private int imageHeight;

        private List<Blob> blobs = new List<Blob>();

        /// <summary>
        /// Order of the blobs returned by <see cref="GetObjectsInformation"/>.
        /// </summary>
        public ObjectsOrder ObjectsOrder { get; set; }

        public override void OnProcess()
        {
            imageWidth = Source.Width;
            imageHeight = Source.Height;
            objectLabels = new int[imageWidth * imageHeight];
            blobs = new List<Blob>();

            var stack = new Stack<int>();

            for (int start = 0; start < objectLabels.Length; start++)
            {
                if (objectLabels[start] != 0 || !IsObject(start))
                {
                    continue;
                }

                // Flood fill of one blob, collecting its bounding rectangle and centre on the way.
                var blob = new Blob { Id = blobs.Count + 1 };
                int left = imageWidth, top = imageHeight, right = -1, bottom = -1;
                long sumX = 0, sumY = 0;

                objectLabels[start] = blob.Id;
                stack.Push(start);

                while (stack.Count > 0)
                {
                    var current = stack.Pop();
                    var cx = current % imageWidth;
                    var cy = current / imageWidth;

                    blob.Area++;
                    sumX += cx;
                    sumY += cy;
                    left = Math.Min(left, cx);
                    right = Math.Max(right, cx);
                    top = Math.Min(top, cy);
                    bottom = Math.Max(bottom, cy);

                    for (int ny = Math.Max(0, cy - 1); ny <= Math.Min(imageHeight - 1, cy + 1); ny++)
                    {
                        for (int nx = Math.Max(0, cx - 1); nx <= Math.Min(imageWidth - 1, cx + 1); nx++)
                        {
                            var n = (ny * imageWidth) + nx;

                            if (objectLabels[n] == 0 && IsObject(n))
                            {
                                objectLabels[n] = blob.Id;
                                stack.Push(n);
                            }
                        }
                    }
                }

                blob.Left = left;
                blob.Top = top;
                blob.Width = right - left + 1;
                blob.Height = bottom - top + 1;
                blob.CenterOfGravity = new Point((int)(sumX / blob.Area), (int)(sumY / blob.Area));

                blobs.Add(blob);
            }
        }

        /// <summary>
        /// The blobs found by the last OnProcess, in the order of <see cref="ObjectsOrder"/>.
        /// Empty before the filter was rendered.
        /// </summary>
        public List<Blob> GetObjectsInformation()
        {
            switch (ObjectsOrder)
            {
                case ObjectsOrder.Size:
                    return blobs.OrderByDescending(b => (long)b.Width * b.Height).ToList();
                case ObjectsOrder.Area:
                    return blobs.OrderByDescending(b => b.Area).ToList();
                case ObjectsOrder.YX:
                    return blobs.OrderBy(b => b.CenterOfGravity.Y).ThenBy(b => b.CenterOfGravity.X).ToList();
                case ObjectsOrder.XY:
                    return blobs.OrderBy(b => b.CenterOfGravity.X).ThenBy(b => b.CenterOfGravity.Y).ToList();
                default:
                    return blobs.ToList();
            }
        }

        /// <summary>
        /// The outer pixels of a blob: the leftmost and rightmost of each of its rows and the
        /// topmost and bottommost of each of its columns, each once.
        /// </summary>
        public List<Point> GetBlobsEdgePoints(Blob blob)
        {
            var points = new List<Point>();

            if (objectLabels == null || blob == null)
            {
                return points;
            }

            var added = new HashSet<int>();

            for (int y = blob.Top; y < blob.Top + blob.Height; y++)
            {
                int first = -1, last = -1;

                for (int x = blob.Left; x < blob.Left + blob.Width; x++)
                {
                    if (objectLabels[(y * imageWidth) + x] == blob.Id)
                    {
                        if (first < 0)
                        {
                            first = x;
                        }

                        last = x;
                    }
                }

                AddPoint(points, added, first, y);
                AddPoint(points, added, last, y);
            }

            for (int x = blob.Left; x < blob.Left + blob.Width; x++)
            {
                int first = -1, last = -1;

                for (int y = blob.Top; y < blob.Top + blob.Height; y++)
                {
                    if (objectLabels[(y * imageWidth) + x] == blob.Id)
                    {
                        if (first < 0)
                        {
                            first = y;
                        }

                        last = y;
                    }
                }

                AddPoint(points, added, x, first);
                AddPoint(points, added, x, last);
            }

            return points;
        }

        private bool IsObject(int position)
        {
            var pixel = Source[position % imageWidth, position / imageWidth];

            return pixel.R != 0 || pixel.G != 0 || pixel.B != 0;
        }

        private void AddPoint(List<Point> points, HashSet<int> added, int x, int y)
        {
            // -1 means the row or column holds none of the blob's pixels.
            if (x >= 0 && y >= 0 && added.Add((y * imageWidth) + x))
            {
                points.Add(new Point(x, y));
            }
        }
    }
}
