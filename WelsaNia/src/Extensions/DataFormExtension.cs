/*
 * Builds the HTTP request body for submitting a DataForm, as either a multipart form or a JSON
 * string. Both paths send DataFormId first, then walk the fields in order with the same filters.
 * In multipart mode a file field becomes a metadata part plus an optional content part; in JSON
 * mode it becomes the whole file object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using NorbeRio;
using WelsaNia.Tools;
using WelsaNia.Web;

namespace WelsaNia.Extensions
{
    public static class DataFormExtension
    {

        public static HttpContent GetPostContent(this DataForm dataForm, bool includePasswordFields = true, bool includeFileContent = true)
        {

            // Multipart is used only when at least one field is a file and
            // AppVersion.IsNewerSP6Version returns true for the given version. Every other form is
            // sent as JSON.
            if (dataForm.Fields.Any(x => x.Type == DataField.FieldType.File) && AppVersion.IsNewerSP6Version(AppVersion.SP6Versions.SP6_6_2_14192))
            {
                var content = new MultipartFormDataContent();
                // Part names are wrapped in literal double quotes here and for plain fields, but
                // not for the file metadata part.
                content.Add(new StringContent($"{dataForm.DataFormId}"), "\"DataFormId\"");

                foreach (var field in dataForm.Fields)
                {
                    // A field is sent only if it passes three checks: passwords are dropped when
                    // includePasswordFields is false, unnamed fields are skipped, and disabled
                    // fields are skipped.
                    if (includePasswordFields || field.Type != DataField.FieldType.Password)
                    {
                        if (!string.IsNullOrEmpty(field.Name))
                        {
                            if (field.Enabled)
                            {
                                if (field.Type == DataField.FieldType.File)
                                {

                                    if (field.File != null)
                                    {
                                        // Metadata is sent whenever File is set, even when the
                                        // bytes are withheld, and length is 0 when Content is
                                        // null.
                                        var metadata = new Dictionary<string, dynamic>();
                                        metadata.Add("storageFileId", field.File.StorageFileId);
                                        metadata.Add("name", field.File.Name);
                                        metadata.Add("length", field.File.Content != null ? field.File.Content.Length : 0);
                                        metadata.Add("contentType", field.File.ContentType);

                                        content.Add(new StringContent(JsonConvert.SerializeObject(metadata)), field.Name + "_FileMetaData");

                                        // Bytes are attached only when requested, non-empty and
                                        // free of validation errors, so an invalid file still
                                        // sends its metadata.
                                        if (includeFileContent && field.File.Content != null && field.File.Content.Length > 0 && field.ValidationErrors.Count == 0)
                                        {

                                            // The MIME type is looked up from the extension of
                                            // File.Name, not taken from File.ContentType.
                                            content.Add(WebClient.CreateFileContent(new MemoryStream(field.File.Content), field.Name + "_FileContent", field.Name + "_FileContent", MimeTypeMapper.GetMimeType(Path.GetExtension(field.File.Name))));
                                        }
                                    }
                                }
                                else if(field.DataSource != null)
                                {
                                    // Fields with a data source send Value; other fields send
                                    // DisplayValue, with null sent as an empty string.
                                    content.Add(new StringContent($"{field.Value}"), "\"" + field.Name + "\"");
                                }
                                else
                                {
                                    content.Add(new StringContent(field.DisplayValue??""), "\"" + field.Name + "\"");
                                }
                            }
                        }
                    }
                }
                return content;
            }
            else
            {
                var data = new Dictionary<string, dynamic>
                {
                    { "DataFormId", dataForm.DataFormId }
                };

                // Dictionary.Add throws ArgumentException if two sent fields share a name or a
                // field is named DataFormId.
                foreach (var field in dataForm.Fields)
                {
                    if (includePasswordFields || field.Type != DataField.FieldType.Password)
                    {
                        if (!string.IsNullOrEmpty(field.Name))
                        {
                            if (field.Enabled)
                            {
                                if (field.Type == DataField.FieldType.File)
                                {
                                    if (field.File != null)
                                    {
                                        if (includeFileContent)
                                        {
                                            // The whole File object is serialized, content
                                            // included. Null entries below keep the key present
                                            // when the file is missing or excluded.
                                            data.Add(field.Name, field.File);
                                        }
                                        else
                                        {
                                            data.Add(field.Name, null);
                                        }
                                    }
                                    else
                                    {
                                        data.Add(field.Name, null);
                                    }

                                }
                                else if(field.DataSource!=null)
                                {
                                    data.Add(field.Name, field.Value);
                                }
                                else
                                {
                                    data.Add(field.Name, field.DisplayValue);
                                }
                            }
                        }
                    }

                }

                return new StringContent(JsonConvert.SerializeObject(data));
            }
        }

    }
}
