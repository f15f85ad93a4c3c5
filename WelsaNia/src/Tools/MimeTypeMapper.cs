using System;
using System.Collections.Generic;

namespace WelsaNia.Tools
{
    /// <summary>
    /// Content types of the files the app uploads (documents and photos), by file extension.
    /// </summary>
    public static class MimeTypeMapper
    {
        private const string DefaultMimeType = "application/octet-stream";

        private static readonly Dictionary<string, string> mimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "pdf", "application/pdf" },
            { "doc", "application/msword" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "ppt", "application/vnd.ms-powerpoint" },
            { "pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { "txt", "text/plain" },
            { "csv", "text/csv" },
            { "xml", "application/xml" },
            { "zip", "application/zip" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "png", "image/png" },
            { "gif", "image/gif" },
            { "bmp", "image/bmp" },
            { "tif", "image/tiff" },
            { "tiff", "image/tiff" },
            { "heic", "image/heic" },
        };

        /// <summary>
        /// Takes the extension with or without its dot (as Path.GetExtension gives it); an
        /// unknown or empty one gives application/octet-stream.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return DefaultMimeType;

            return mimeTypes.TryGetValue(extension.TrimStart('.'), out var mimeType) ? mimeType : DefaultMimeType;
        }
    }
}
