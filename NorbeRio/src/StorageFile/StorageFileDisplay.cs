/*
 * Represents a stored file or directory for display, and entries form a tree through Children.
 */
using System;
using System.Collections.Generic;

namespace NorbeRio.StorageFile
{
    public class StorageFileDisplay
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime DisplayDate { get; set; }
        public bool IsDirectory { get; set; }
        public bool IsNew { get; set; }
        public string? Path { get; set; }
        public string? FileName { get; set; }
        public string? Description { get; set; }
        public string? Description2 { get; set; }
        public string? FilterKey { get; set; }
        /// <summary>
        /// Starts empty, so an entry without children has an empty list rather than null.
        /// </summary>
        public List<StorageFileDisplay> Children { get; set; } = new();
    }
}
