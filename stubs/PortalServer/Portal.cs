// Stand-in for the portal server: the in-memory state, loaded from seed.json at start.
using System.Security.Cryptography;
using Newtonsoft.Json;
using NorbeRio;
using NorbeRio.BusinessCase;
using NorbeRio.DocumentTransfer;
using NorbeRio.Identity;
using NorbeRio.Layout;
using NorbeRio.Locales;
using NorbeRio.Maintenance;
using NorbeRio.MessageExchange;
using NorbeRio.News;
using NorbeRio.Resource;
using NorbeRio.StorageFile;

namespace PortalServer
{
    /// <summary>The seed file's shape; the NorbeRio classes are used where the app reads them as they are.</summary>
    public class Seed
    {
        public SeedUser User { get; set; }
        /// <summary>The address the sign-in hands to the app as the session's (baseUrl); null: none.</summary>
        public string SessionBaseUrl { get; set; }
        public Dictionary<string, object> LayoutSettings { get; set; }
        public LayoutDescriptor Descriptor { get; set; }
        public List<StringBundle> Bundles { get; set; }
        public MaintenanceWindow MaintenanceWindow { get; set; }
        public List<StartPageNews> StartPageNews { get; set; }
        public List<SecureAreaNews> SecureAreaNews { get; set; }
        public List<Anstellung> Employments { get; set; }
        public List<AccountGrid> Accounts { get; set; }
        public List<CaseType> BusinessCaseTypes { get; set; }
        public List<CaseRecord> BusinessCases { get; set; }
        public List<FileRecord> StorageFiles { get; set; }
        public List<SubjectRecord> MessageSubjects { get; set; }
        public List<MessageExchangeContact> Contacts { get; set; }
        public List<TransferRecord> DocumentTransfers { get; set; }
        public List<Notification> Notifications { get; set; }
        public List<SettingsDefinition> SettingsEditors { get; set; }
        public List<ResourceRecord> Resources { get; set; }
    }

    public class SeedUser
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DisplayName { get; set; }
        public string Language { get; set; }
        public string[] Roles { get; set; }
        public string[] Areas { get; set; }
        public bool MustChangePassword { get; set; }
        public bool HasOfferModule { get; set; }
        /// <summary>The Base32 secret of two-factor sign-in; null: the password alone signs in.</summary>
        public string TwoFactorSecret { get; set; }
        /// <summary>Values the settings editors show and change, e.g. Email, MobilNr.</summary>
        public Dictionary<string, string> Values { get; set; } = new();
    }

    public class AccountGrid
    {
        public int AnstID { get; set; }
        public DataGrid Grid { get; set; }
    }

    public class CaseType
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        /// <summary>True for a change that is booked (Mutation); false for a simulation.</summary>
        public bool Book { get; set; }
        public bool WebOnly { get; set; }
        public List<CaseStep> Steps { get; set; }
    }

    public class CaseStep
    {
        public string Title { get; set; }
        public DataForm Form { get; set; }
    }

    public class CaseRecord
    {
        public int Id { get; set; }
        public int AnstID { get; set; }
        public string TypeName { get; set; }
        public BusinessCaseStatus Status { get; set; }
        public int CurrentStep { get; set; } = 1;
        public DateTime CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public DateTime? ProcessedDate { get; set; }
        /// <summary>Seed only: field values by name, applied to the step forms at load.</summary>
        public Dictionary<string, string> Values { get; set; }
        [JsonIgnore] public List<DataForm> Forms { get; set; }
        [JsonIgnore] public List<FileContent> Documents { get; set; } = new();
    }

    public class FileRecord
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public bool IsDirectory { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public string FilterKey { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>Seed only: the text a seeded file holds (a .pdf name gets a PDF of it).</summary>
        public string Text { get; set; }
        /// <summary>False for attachments (messages, forms, transfers), which the documents tree leaves out.</summary>
        public bool InTree { get; set; } = true;
        public string ContentType { get; set; }
        [JsonIgnore] public Guid ResourceId { get; set; }
    }

    public class SubjectRecord
    {
        public int SubjectId { get; set; }
        public int AnstID { get; set; }
        public string SubjectText { get; set; }
        public bool Archived { get; set; }
        public List<MessageRecord> Messages { get; set; } = new();
    }

    public class MessageRecord
    {
        public int Id { get; set; }
        public string MessageText { get; set; }
        public string CreatedUserText { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsFromUser { get; set; }
        public List<int> FileIds { get; set; } = new();
    }

    public class TransferRecord
    {
        public int Id { get; set; }
        public int AnstID { get; set; }
        public string SubjectText { get; set; }
        public DocumentTransferSign Sign { get; set; }
        public DocumentTransferStatus Status { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public DateTime? ProcessDate { get; set; }
        public string ProcessRemark { get; set; }
        public int OriginalFileId { get; set; }
        public int? SignedFileId { get; set; }
    }

    public class SettingsDefinition
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ButtonText { get; set; }
        /// <summary>Fields named after the user's Values; they show the current value.</summary>
        public DataForm CurrentValues { get; set; }
        public List<SettingsStep> Steps { get; set; }
        /// <summary>A page of the portal (path) that the app opens instead of a wizard, and the resource it links.</summary>
        public string RedirectUri { get; set; }
        public int ResourceId { get; set; }
    }

    public class SettingsStep
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public DataForm Form { get; set; }
    }

    public class SettingsWizard
    {
        public Guid Id { get; set; }
        public string Type { get; set; }
        public int CurrentStep { get; set; } = 1;
        public List<DataForm> Forms { get; set; }
        public bool IsFinished { get; set; }
        /// <summary>The new two-factor secret a QRCode field hands to the authenticator app; null when there is none.</summary>
        public string Secret { get; set; }
    }

    public class ResourceRecord
    {
        public int Id { get; set; }
        public string Language { get; set; }
        public ResourceType Type { get; set; }
        public string FileName { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
        public string Mail { get; set; }
        public string Tel { get; set; }
        [JsonIgnore] public Guid ResourceId { get; set; }
    }

    public class Blob
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Bytes { get; set; }
    }

    /// <summary>All state of the stand-in. One lock guards it; requests are few.</summary>
    public class Portal
    {
        public static readonly JsonSerializerSettings Json = new()
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
        };

        public readonly object Lock = new();
        public Seed Seed { get; }
        public SeedUser User => Seed.User;

        public Dictionary<string, DateTime> AccessTokens { get; } = new();
        public HashSet<string> RefreshTokens { get; } = new();
        /// <summary>The web sessions (cookie PortalSession) that sign-ins opened, and sign-ins waiting for their code.</summary>
        public HashSet<string> Sessions { get; } = new();
        public HashSet<string> PendingSignIns { get; } = new();
        public Dictionary<Guid, DeviceInfo> Devices { get; } = new();
        public Dictionary<Guid, Blob> Blobs { get; } = new();
        public Dictionary<Guid, DataForm> FormsById { get; } = new();
        public Dictionary<Guid, DataGrid> GridsById { get; } = new();
        public Dictionary<Guid, SettingsWizard> Wizards { get; } = new();
        private int _nextId = 5000;

        public static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromMinutes(30);

        public Portal(string seedPath)
        {
            Seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath), Json);

            foreach (var file in Seed.StorageFiles.Where(f => !f.IsDirectory))
            {
                var bytes = file.FileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                    ? Pdf.Build(file.Description ?? file.FileName, file.Text.Split('\n').Select(l => ("", l)))
                    : System.Text.Encoding.UTF8.GetBytes(file.Text ?? "");
                file.ContentType ??= ContentTypeOf(file.FileName);
                file.ResourceId = AddBlob(file.FileName, file.ContentType, bytes);
            }
            foreach (var resource in Seed.Resources.Where(r => r.Type == ResourceType.File))
                resource.ResourceId = AddBlob(resource.FileName, ContentTypeOf(resource.FileName), Pdf.Build(resource.FileName, resource.Text.Split('\n').Select(l => ("", l))));

            foreach (var employment in Seed.Employments)
            {
                foreach (var form in employment.DashboardForms.Concat(employment.DashboardBoxForms))
                    foreach (var f in new[] { form.HeaderForm, form.Form, form.FooterForm }.Where(f => f != null))
                        FormsById[f.DataFormId] = f;
                foreach (var report in employment.ReportForms.Where(r => r.Input != null))
                    FormsById[report.Input.DataFormId] = report.Input;
            }
            foreach (var account in Seed.Accounts)
                GridsById[account.Grid.DataGridId] = account.Grid;

            foreach (var record in Seed.BusinessCases)
            {
                record.Forms = NewCaseForms(CaseTypeOf(record));
                foreach (var field in record.Forms.SelectMany(f => f.Fields))
                    if (record.Values != null && record.Values.TryGetValue(field.Name ?? "", out var value))
                        field.Value = value;
                record.Values = null;
            }

            _nextId = new[] { Seed.BusinessCases.Select(c => c.Id), Seed.StorageFiles.Select(f => f.Id),
                Seed.MessageSubjects.Select(s => s.SubjectId), Seed.MessageSubjects.SelectMany(s => s.Messages).Select(m => m.Id),
                Seed.DocumentTransfers.Select(t => t.Id), Seed.Notifications.Select(n => n.Id) }
                .SelectMany(x => x).DefaultIfEmpty(0).Max() + 1;
        }

        public int NextId() => _nextId++;

        public static T Clone<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, Json), Json);

        public static string NewToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public JwtTokenResult IssueTokens()
        {
            var result = new JwtTokenResult { AccessToken = NewToken(), RefreshToken = NewToken() };
            AccessTokens[result.AccessToken] = DateTime.UtcNow + AccessTokenLifetime;
            RefreshTokens.Add(result.RefreshToken);
            return result;
        }

        public bool IsValidAccessToken(string token) =>
            token != null && AccessTokens.TryGetValue(token, out var expires) && expires > DateTime.UtcNow;

        public Guid AddBlob(string fileName, string contentType, byte[] bytes)
        {
            var id = Guid.NewGuid();
            Blobs[id] = new Blob { FileName = fileName, ContentType = contentType, Bytes = bytes };
            return id;
        }

        /// <summary>The first step of a download: the file's metadata; its bytes come from /api/resource/file/{Id}.</summary>
        public FileContent FileContentOf(Guid blobId)
        {
            var blob = Blobs[blobId];
            return new FileContent { Id = blobId, FileName = blob.FileName, ContentType = blob.ContentType, Version = 1 };
        }

        public FileRecord AddFile(string fileName, string contentType, byte[] bytes, bool inTree, int parentId = 0)
        {
            var file = new FileRecord
            {
                Id = NextId(), ParentId = parentId, FileName = fileName, CreatedDate = DateTime.Now, InTree = inTree,
                ContentType = string.IsNullOrEmpty(contentType) ? ContentTypeOf(fileName) : contentType,
            };
            file.ResourceId = AddBlob(fileName, file.ContentType, bytes);
            Seed.StorageFiles.Add(file);
            return file;
        }

        public static string ContentTypeOf(string fileName) => Path.GetExtension(fileName ?? "").ToLowerInvariant() switch
        {
            ".pdf" => "application/pdf",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".txt" => "text/plain",
            ".csv" => "text/csv",
            ".svg" => "image/svg+xml",
            _ => "application/octet-stream",
        };

        /// <summary>A text of the bundles in the user's language, German as the fallback.</summary>
        public string T(string key)
        {
            string Find(string lang) => Seed.Bundles.Where(b => b.STID == 0 && b.Language == lang)
                .Select(b => b.Dictionary.TryGetValue(key, out var v) ? v : null).FirstOrDefault(v => v != null);
            return Find(User.Language) ?? Find("D") ?? key;
        }

        public Anstellung Employment(int anstid) => Seed.Employments.FirstOrDefault(e => e.AnstID == anstid);

        public CaseType CaseTypeOf(CaseRecord record) => Seed.BusinessCaseTypes.First(t => t.Name == record.TypeName);

        public List<DataForm> NewCaseForms(CaseType type) => type.Steps.Select(s =>
        {
            var form = Clone(s.Form);
            form.DataFormId = Guid.NewGuid();
            return form;
        }).ToList();

        public bool IsUnread(Notification.NotificationReferenceType type, int id) =>
            Seed.Notifications.Any(n => n.ReadDate == null && Refers(n, type, id));

        /// <summary>Whether the notification is about the item; a message's notification names the message, so it is about its subject.</summary>
        public bool Refers(Notification n, Notification.NotificationReferenceType type, int id) =>
            n.ReferenceType == type && (n.ReferenceInt == id || type == Notification.NotificationReferenceType.MessageExchange
                && Seed.MessageSubjects.Any(s => s.SubjectId == id && s.Messages.Any(m => m.Id == n.ReferenceInt)));

        /// <summary>Marks matching unread notifications read; true if any was.</summary>
        public bool MarkRead(Func<Notification, bool> match)
        {
            var hits = Seed.Notifications.Where(n => n.ReadDate == null && match(n)).ToList();
            foreach (var n in hits)
                n.ReadDate = DateTime.Now;
            return hits.Count > 0;
        }

        public UserInfo UserInfo(bool authenticated) => authenticated
            ? new UserInfo
            {
                IsAuthenticated = true,
                DisplayName = User.DisplayName,
                Roles = User.Roles,
                Areas = User.Areas,
                Language = User.Language,
                MustChangePassword = User.MustChangePassword,
                HasEmail = !string.IsNullOrEmpty(User.Values.GetValueOrDefault("Email")),
                HasMobile = !string.IsNullOrEmpty(User.Values.GetValueOrDefault("MobilNr")),
                HasOfferModule = User.HasOfferModule,
            }
            : new UserInfo { IsAuthenticated = false, Roles = Array.Empty<string>(), Areas = Array.Empty<string>(), Language = User.Language };
    }
}
