/*
 * Holds a file's id, name, bytes and content type, with a Version from IVersionable.
 */
using System;
using NorbeRio.Internal;

namespace NorbeRio
{
    public class FileContent : IVersionable
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public byte[] Contents { get; set; }
        public string ContentType { get; set; }

        public int Version { get; set; }
    }
}
