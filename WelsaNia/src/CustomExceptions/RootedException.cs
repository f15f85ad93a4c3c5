/*
 * An exception with no message or data; its type alone carries the meaning.
 */
using System;

namespace WelsaNia.CustomExceptions
{
    public class RootedException : Exception
    {
        public RootedException() : base()
        {
        }
    }
}
