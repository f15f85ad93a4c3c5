namespace WelsaNia.Tools.ImagingLibrary.Entities
{
    /// <summary>
    /// Colour of one pixel, 0–255 per channel. A is the opacity, 255 is opaque.
    /// </summary>
    public struct Pixel
    {
        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public byte A { get; set; }
    }
}
