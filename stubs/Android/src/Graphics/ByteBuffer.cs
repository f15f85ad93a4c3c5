// Stand-in for Java.Nio.ByteBuffer (Mono.Android): a byte array with a read position, as
// WelsaNia.Droid's PixelMapHelper hands it to Bitmap.CopyPixelsFromBuffer.
namespace Java.Nio
{
    public class ByteBuffer
    {
        private ByteBuffer(byte[] array)
        {
            Array = array;
        }

        /// <summary>
        /// The wrapped array itself, not a copy.
        /// </summary>
        internal byte[] Array { get; }

        /// <summary>
        /// Index of the next byte to read.
        /// </summary>
        internal int Position { get; set; }

        /// <summary>
        /// A buffer over the array, positioned at its start; changes show through both ways.
        /// </summary>
        public static ByteBuffer Wrap(byte[] array)
        {
            return new ByteBuffer(array ?? throw new System.ArgumentNullException(nameof(array)));
        }

        /// <summary>
        /// Sets the position back to the start.
        /// </summary>
        public ByteBuffer Rewind()
        {
            Position = 0;

            return this;
        }
    }
}
