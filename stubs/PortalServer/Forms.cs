// Stand-in for the portal server: reads the forms the app posts and answers them as its on-change scripts would.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorbeRio;
using NorbeRio.VBScript;

namespace PortalServer
{
    /// <summary>A posted DataForm: the values by field name, and the files of file fields.</summary>
    public class PostedForm
    {
        public Guid DataFormId { get; set; }
        public Dictionary<string, object> Values { get; } = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, DataFieldFile> Files { get; } = new(StringComparer.OrdinalIgnoreCase);
    }

    public static class Forms
    {
        /// <summary>
        /// An uploaded file's name. HttpClient sends a non-ASCII name MIME-encoded (=?utf-8?B?…?=),
        /// so that form is decoded here.
        /// </summary>
        public static string FileName(IFormFile file)
        {
            var name = file.FileName.Trim('"');
            if (name.StartsWith("=?utf-8?B?", StringComparison.OrdinalIgnoreCase) && name.EndsWith("?="))
                return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(name[10..^2]));
            return name;
        }

        /// <summary>
        /// The app posts {"DataFormId":…,"Name":value} as JSON, or multipart with one part per field and
        /// Name_FileMetaData / Name_FileContent parts for a file field.
        /// </summary>
        public static async Task<PostedForm> Read(HttpRequest request)
        {
            var posted = new PostedForm();
            if (request.HasFormContentType)
            {
                var form = await request.ReadFormAsync();
                foreach (var (key, value) in form)
                {
                    if (key.Equals("DataFormId", StringComparison.OrdinalIgnoreCase))
                        posted.DataFormId = Guid.TryParse(value, out var id) ? id : Guid.Empty;
                    else if (key.EndsWith("_FileMetaData"))
                    {
                        var meta = JObject.Parse(value.ToString());
                        posted.Files[key[..^"_FileMetaData".Length]] = new DataFieldFile
                        {
                            StorageFileId = meta.Value<int?>("storageFileId"),
                            Name = meta.Value<string>("name"),
                            Length = meta.Value<int?>("length") ?? 0,
                            ContentType = meta.Value<string>("contentType"),
                        };
                    }
                    else
                        posted.Values[key] = value.ToString();
                }
                foreach (var file in form.Files.Where(f => f.Name.EndsWith("_FileContent")))
                {
                    var name = file.Name[..^"_FileContent".Length];
                    using var stream = new MemoryStream();
                    await file.CopyToAsync(stream);
                    var meta = posted.Files.GetValueOrDefault(name) ?? new DataFieldFile { Name = FileName(file) };
                    meta.Content = stream.ToArray();
                    meta.ContentType ??= file.ContentType;
                    posted.Files[name] = meta;
                }
                return posted;
            }

            var body = await new StreamReader(request.Body).ReadToEndAsync();
            var json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            foreach (var property in json.Properties())
            {
                if (property.Name.Equals("DataFormId", StringComparison.OrdinalIgnoreCase))
                    posted.DataFormId = Guid.TryParse(property.Value.ToString(), out var id) ? id : Guid.Empty;
                else if (property.Value is JObject file)
                    posted.Files[property.Name] = file.ToObject<DataFieldFile>();
                else
                    posted.Values[property.Name] = property.Value.Type == JTokenType.Null ? null : property.Value.ToObject<object>();
            }
            return posted;
        }

        /// <summary>
        /// Puts the posted values into the form. A posted file's bytes become an attachment file of the
        /// portal; the field then keeps only its reference.
        /// </summary>
        public static void Apply(Portal portal, DataForm form, PostedForm posted)
        {
            foreach (var field in form.Fields.Where(f => f.Enabled && !string.IsNullOrEmpty(f.Name)))
            {
                if (field.Type == DataField.FieldType.TextBox_File)
                {
                    if (posted.Files.TryGetValue(field.Name, out var file))
                    {
                        if (file.Content != null && file.Content.Length > 0)
                        {
                            var stored = portal.AddFile(file.Name, file.ContentType, file.Content, inTree: false);
                            field.File = new DataFieldFile { StorageFileId = stored.Id, Name = stored.FileName, Length = file.Content.Length, ContentType = stored.ContentType };
                        }
                        else if (file.StorageFileId == null || file.StorageFileId != field.File?.StorageFileId)
                            field.File = null;
                    }
                    else if (posted.Values.ContainsKey(field.Name))
                        field.File = null;
                }
                else if (posted.Values.TryGetValue(field.Name, out var value))
                {
                    // Swiss group separators, as in 5'000.00, are dropped before a number is read.
                    if (value is string s && field.DataType is DataField.ValueType.Integer or DataField.ValueType.Double or DataField.ValueType.Prozent)
                        value = s.Replace("'", "").Replace("\u2019", "");
                    field.Value = value is string empty && empty.Length == 0 ? null : value;
                }
            }
        }

        /// <summary>
        /// Checks the form's visible and enabled fields (or only the named one) and returns one result per
        /// field, as the on-change reply and the 400 body carry them.
        /// </summary>
        public static (bool Valid, VBScriptOnChangedResult Result) Check(Portal portal, DataForm form, string onlyField = null)
        {
            var result = new VBScriptOnChangedResult { DataFormResult = new VBScriptDataFormResult() };
            foreach (var field in form.Fields)
            {
                var fieldResult = new VBScriptDataFieldResult
                {
                    Name = field.Name,
                    LabelName = field.LabelName,
                    Value = field.Type == DataField.FieldType.TextBox_File ? null : field.Value,
                    DisplayValue = field.DisplayValue,
                    Visible = field.Visible,
                    Enabled = field.Enabled,
                    Required = field.Required,
                    Label = field.Label,
                    HelpText = field.HelpText,
                    BackgroundColor = field.BackgroundColor,
                    MinVal = field.MinVal,
                    MaxVal = field.MaxVal,
                    SliderStep = field.SliderStep,
                    DataSource = field.DataSource,
                    Chart = field.Chart,
                };
                if (field.Visible && field.Enabled && (onlyField == null || string.Equals(onlyField, field.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    foreach (var error in Errors(portal, field))
                        fieldResult.ValidationErrors.Add(error);
                    fieldResult.HasParseError = field.HasParseError();
                }
                field.ValidationErrors = fieldResult.ValidationErrors;
                result.DataFormResult.Fields.Add(fieldResult);
            }
            return (result.IsValidForm, result);
        }

        private static IEnumerable<string> Errors(Portal portal, DataField field)
        {
            if (field.IsEmptyValue())
            {
                if (field.Required)
                    yield return portal.T("Andere.Validierung.AngabeErforderlich");
                yield break;
            }
            if (field.HasParseError())
            {
                yield return portal.T("Andere.Validierung.UngueltigerWert");
                yield break;
            }
            var value = field.Value;
            if (value is double or int)
            {
                var number = Convert.ToDouble(value);
                if ((field.MinVal.HasValue && number < field.MinVal) || (field.MaxVal.HasValue && number > field.MaxVal))
                    yield return string.Format(portal.T("Andere.Validierung.Bereich"), field.MinVal, field.MaxVal);
            }
            if (value is DateTime date && ((field.MinDat.HasValue && date < field.MinDat) || (field.MaxDat.HasValue && date > field.MaxDat)))
                yield return string.Format(portal.T("Andere.Validierung.Bereich"), field.MinDat?.ToString("dd.MM.yyyy"), field.MaxDat?.ToString("dd.MM.yyyy"));
            if (field.MaxLength > 0 && value is string text && text.Length > field.MaxLength)
                yield return string.Format(portal.T("Andere.Validierung.MaxLaenge"), field.MaxLength);
        }

        /// <summary>The reply body of on-change, and of a 400 from the form posts.</summary>
        public static string OnChangeBody(string nonce, VBScriptOnChangedResult result) =>
            JsonConvert.SerializeObject(new { nonce, onChangedResult = result }, Portal.Json);

        /// <summary>The field's value as a line of a PDF.</summary>
        public static (string, string) Line(DataField field) =>
            (field.Label ?? field.Name, field.Type == DataField.FieldType.TextBox_File ? field.File?.Name : field.DisplayValue);
    }
}
