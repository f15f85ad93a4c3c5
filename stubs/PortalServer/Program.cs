// Stand-in for the portal server that the WelsaNia app talks to: its Web API under /api, the web
// sign-in page at /?client=spm, and the SignalR hub /hubs/event. The real server can't be had here.
// State lives in memory, loaded from seed.json beside this file; shared/notes/server-api.md is the
// contract; the seed user signs in as anna.muster with Portal-2026.
// Start: dotnet run --project stubs/PortalServer -- --urls http://127.0.0.1:5080 (the default URL; --seed PATH names another seed file)
using System.Globalization;
using System.Net;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using NorbeRio;
using NorbeRio.BusinessCase;
using NorbeRio.DocumentTransfer;
using NorbeRio.Identity.Settings;
using NorbeRio.Internal.Wizard;
using NorbeRio.MessageExchange;
using NorbeRio.Resource;
using NorbeRio.SignalR;
using NorbeRio.StorageFile;
using NorbeRio.VBScript;
using PortalServer;

// Posted values are display strings: dates as dd.MM.yyyy, numbers with "." as the decimal point.
var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
culture.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
culture.DateTimeFormat.DateSeparator = ".";
CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;

var builder = WebApplication.CreateBuilder(args);
// Loopback only: the default URL, unless --urls (or ASPNETCORE_URLS) names another loopback port.
var urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
if (urls.Split(';').Any(u => !new Uri(u.Replace("*", "x").Replace("+", "x")).IsLoopback))
    throw new ArgumentException($"The portal stand-in listens on 127.0.0.1 only, not on {urls}");
builder.WebHost.UseUrls(urls);
builder.Services.AddSignalR();

var seedPath = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
var portal = new Portal(seedPath);
var app = builder.Build();
var hub = app.Services.GetRequiredService<IHubContext<EventHub>>();

// ---------------------------------------------------------------- helpers

IResult Json(object value, int status = 200) =>
    Results.Text(JsonConvert.SerializeObject(value, Portal.Json), "application/json; charset=utf-8", null, status);
IResult BadRequest(object body) => Json(body, 400);
IResult NotFound(string what) => Json(new ErrorMessage { Message = $"{what} not found", TraceId = Guid.NewGuid().ToString() }, 404);
async Task<T> Body<T>(HttpRequest request) =>
    JsonConvert.DeserializeObject<T>(await new StreamReader(request.Body).ReadToEndAsync(), Portal.Json);
string Bearer(HttpContext context)
{
    var header = context.Request.Headers.Authorization.ToString();
    if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        return header[7..].Trim();
    return context.Request.Query["access_token"].FirstOrDefault();
}
bool SignedIn(HttpContext context) => portal.IsValidAccessToken(Bearer(context));
void Notify(EventType type) => _ = hub.Clients.All.SendAsync("notify", (int)type);
Dictionary<string, string[]> Errors() => new();
void AddError(Dictionary<string, string[]> errors, string key, string text) =>
    errors[key] = errors.TryGetValue(key, out var list) ? list.Append(text).ToArray() : new[] { text };

// Routes that the app calls before sign-in; everything else under /api and /hubs needs the bearer token.
string[] anonymous =
{
    "/api/identity/ping", "/api/identity/userinfo", "/api/mobile/version", "/api/mobile/addorupdatedevice",
    "/api/mobile/maintenancewindow", "/api/mobile/refreshtoken", "/api/mobile/demo/appsettings", "/api/layout/", "/api/news/startpage",
};
app.Use(async (context, next) =>
{
    var path = (context.Request.Path.Value ?? "").ToLowerInvariant();
    var guarded = (path.StartsWith("/api/") && !anonymous.Any(path.StartsWith)) || path.StartsWith("/hubs/");
    bool allowed;
    lock (portal.Lock)
        allowed = !guarded || SignedIn(context);
    if (!allowed)
    {
        context.Response.StatusCode = 401;
        return;
    }
    await next();
});

// ---------------------------------------------------------------- sign-in page

string LoginLanguage(HttpRequest request) =>
    (request.Query["lang"].FirstOrDefault() ?? portal.Seed.Descriptor.DefaultLanguage).ToUpperInvariant();
string LoginText(string lang, string key) =>
    portal.Seed.Bundles.Where(b => b.STID == 0 && (b.Language == lang || b.Language == "D"))
        .OrderBy(b => b.Language == lang ? 0 : 1)
        .Select(b => b.Dictionary.TryGetValue(key, out var v) ? v : null).FirstOrDefault(v => v != null) ?? key;
// The sign-in page: the password form, or the code step of a two-factor sign-in, whose link hands
// the secret to the authenticator app, whose code signs in.
string LoginForm(string lang, string userName, string error, string pending = null)
{
    Func<string, string> e = WebUtility.HtmlEncode;
    var fields = pending == null ? $"""
        <label for="username">{e(LoginText(lang, "Andere.Login.Benutzername"))}</label>
        <input type="text" id="username" name="username" value="{e(userName ?? "")}">
        <label for="password">{e(LoginText(lang, "Andere.Login.Kennwort"))}</label>
        <input type="password" id="password" name="password">
        """ : $"""
        <p>{e(LoginText(lang, "Andere.Login.Code.Text"))}</p>
        <p><a href="{e(Totp.Url(portal.User.UserName, portal.User.TwoFactorSecret))}">{e(LoginText(lang, "Button.Open2FAApp"))}</a></p>
        <input type="hidden" name="pending" value="{e(pending)}">
        <label for="code">{e(LoginText(lang, "Andere.Login.Code"))}</label>
        <input type="text" id="code" name="code">
        """;
    return $"""
        <!DOCTYPE html>
        <html><head><meta charset="utf-8"><title>{e(LoginText(lang, "Andere.Login.Titel"))}</title></head>
        <body>
        <h1>{e(LoginText(lang, "Andere.Login.Titel"))}</h1>
        {(error == null ? "" : $"<p class=\"error\">{e(error)}</p>")}
        <form method="post">
        {fields}
        <button type="submit">{e(LoginText(lang, "Andere.Login.Anmelden"))}</button>
        </form>
        </body></html>
        """;
}

app.MapGet("/", (HttpRequest request) => Results.Content(LoginForm(LoginLanguage(request), null, null), "text/html; charset=utf-8"));
app.MapPost("/", async (HttpRequest request, HttpResponse response) =>
{
    var lang = LoginLanguage(request);
    var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
    string userName = form?["username"], password = form?["password"], pending = form?["pending"];
    lock (portal.Lock)
    {
        if (pending != null && !portal.PendingSignIns.Contains(pending))
            return Results.Content(LoginForm(lang, null, null), "text/html; charset=utf-8");
        if (pending != null && !Totp.Check(portal.User.TwoFactorSecret, form["code"]))
            return Results.Content(LoginForm(lang, null, LoginText(lang, "Andere.Login.Code.Fehler"), pending), "text/html; charset=utf-8");
        if (pending == null && (userName != portal.User.UserName || password != portal.User.Password))
            return Results.Content(LoginForm(lang, userName, LoginText(lang, "Andere.Login.Fehler")), "text/html; charset=utf-8");
        if (pending == null && portal.User.TwoFactorSecret != null)
        {
            portal.PendingSignIns.Add(pending = Portal.NewToken());
            return Results.Content(LoginForm(lang, null, null, pending), "text/html; charset=utf-8");
        }
        portal.PendingSignIns.Remove(pending);
        if (new[] { "D", "F", "I", "E" }.Contains(lang) && request.Query.ContainsKey("lang"))
            portal.User.Language = lang;
        // The web session's cookie, which the portal's own pages (a settings editor's RedirectUri) take.
        var session = Portal.NewToken();
        portal.Sessions.Add(session);
        response.Cookies.Append("PortalSession", session, new CookieOptions { HttpOnly = true });
        var tokens = portal.IssueTokens();
        var message = JsonConvert.SerializeObject(new { accessToken = tokens.AccessToken, refreshToken = tokens.RefreshToken, baseUrl = portal.Seed.SessionBaseUrl },
            new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        return Results.Content($"""
            <!DOCTYPE html>
            <html><head><meta charset="utf-8"><title>{WebUtility.HtmlEncode(LoginText(lang, "Andere.Login.Titel"))}</title></head>
            <body>
            <p>{WebUtility.HtmlEncode(LoginText(lang, "Andere.Login.Erfolgreich"))}</p>
            <script>jsBridge.invokeAction('{message}');</script>
            </body></html>
            """, "text/html; charset=utf-8");
    }
});

// Blank placeholder art for the image paths the seed names (logos, contact pictures, picture boxes).
app.MapGet("/images/{name}", (string name) => Results.Text(
    $"""<svg xmlns="http://www.w3.org/2000/svg" width="64" height="64"><title>{WebUtility.HtmlEncode(name)}</title></svg>""",
    "image/svg+xml"));

app.MapHub<EventHub>("/hubs/event");

// ---------------------------------------------------------------- Identity, Mobile

app.MapGet("/api/Identity/ping", () => Results.Ok());
app.MapGet("/api/Identity/userinfo", (HttpContext context) => { lock (portal.Lock) return Json(portal.UserInfo(SignedIn(context))); });
app.MapPost("/api/Identity/signout", (HttpContext context) =>
{
    lock (portal.Lock)
    {
        portal.AccessTokens.Remove(Bearer(context));
        portal.RefreshTokens.Clear();
        portal.Sessions.Clear();
    }
    // The user's live connections end with the session (the portal has one user).
    foreach (var connection in EventHub.Connections.Values)
        connection.Abort();
    return Results.Ok();
});

app.MapGet("/api/Mobile/version", () => Json("6.2.15000.0"));
// The demo portal's app settings, asked before sign-in and the start checks: maintenance mode while the window is active.
app.MapGet("/api/Mobile/demo/appsettings/{appIdentifier}", (string appIdentifier, string language) =>
{
    var lang = (language ?? portal.Seed.Descriptor.DefaultLanguage).ToUpperInvariant();
    return Json(new Dictionary<string, object>
    {
        ["MaintenanceMode"] = portal.Seed.MaintenanceWindow.IsCurrentlyActive,
        ["MaintenanceModeTitel"] = portal.Seed.MaintenanceWindow.Title ?? LoginText(lang, "Andere.Wartungsmodus.Aktuell.Titel"),
        ["MaintenanceModeText"] = portal.Seed.MaintenanceWindow.Text ?? LoginText(lang, "Andere.Wartungsmodus.Aktuell.Text"),
        ["MaintenanceModeButton"] = LoginText(lang, "Andere.Mobile.Wartungsmodus.Button"),
    });
});
app.MapGet("/api/Mobile/maintenancewindow", () => Json(portal.Seed.MaintenanceWindow));
app.MapPost("/api/Mobile/addorupdatedevice", async (HttpRequest request) =>
{
    var device = await Body<DeviceInfo>(request);
    if (device == null || device.InstallId == Guid.Empty)
        return BadRequest(new Dictionary<string, string[]> { ["InstallId"] = new[] { portal.T("Andere.Validierung.AngabeErforderlich") } });
    device.RefreshToken = null;
    lock (portal.Lock)
        portal.Devices[device.InstallId] = device;
    return Results.Ok();
});
// Never 401 or 580 here: the app would wait for itself (it refreshes on those codes).
app.MapPost("/api/mobile/refreshtoken", async (HttpRequest request) =>
{
    var device = await Body<DeviceInfo>(request);
    lock (portal.Lock)
    {
        if (device?.RefreshToken == null || !portal.RefreshTokens.Remove(device.RefreshToken))
            return BadRequest(new ErrorMessage { Message = "The refresh token is not valid.", TraceId = Guid.NewGuid().ToString() });
        if (device.InstallId != Guid.Empty)
        {
            device.RefreshToken = null;
            portal.Devices[device.InstallId] = device;
        }
        return Json(portal.IssueTokens());
    }
});
app.MapGet("/api/Mobile/getdevicetags", () =>
{
    lock (portal.Lock)
        return Json(new[] { $"user:{portal.User.UserName}", $"language:{portal.User.Language}" });
});
// Ends the device's session: its refresh tokens go; the access token lasts until the identity sign-out.
app.MapPost("/api/Mobile/signout-session", () =>
{
    lock (portal.Lock)
        portal.RefreshTokens.Clear();
    return Results.Ok();
});

// ---------------------------------------------------------------- Layout, News

app.MapGet("/api/Layout/settings", () => Json(portal.Seed.LayoutSettings));
app.MapGet("/api/Layout/web/descriptor", () => Json(portal.Seed.Descriptor));
app.MapGet("/api/Layout/bundles/{lang}", (string lang, long? version) =>
    Json(portal.Seed.Bundles.Where(b => string.Equals(b.Language, lang, StringComparison.OrdinalIgnoreCase) && (version == null || b.Version > version)).ToArray()));
app.MapPost("/api/Layout/changelanguage/{lang}", (string lang, HttpContext context) =>
{
    lang = lang.ToUpperInvariant();
    if (!portal.Seed.Descriptor.SupportedLanguages.Contains(lang))
        return BadRequest(new Dictionary<string, string[]> { ["Language"] = new[] { portal.T("Andere.Validierung.UngueltigerWert") } });
    lock (portal.Lock)
        if (SignedIn(context))
            portal.User.Language = lang;
    return Results.Ok();
});
app.MapPost("/api/Layout/error/sendreport", async (HttpRequest request) =>
{
    Console.WriteLine($"Error report: {await new StreamReader(request.Body).ReadToEndAsync()}");
    return Results.Ok();
});

app.MapGet("/api/News/startpage", () => Json(portal.Seed.StartPageNews));
app.MapGet("/api/News/securearea/{stid:int}/{agid:int}/{anstid:int}", (int stid, int agid, int anstid) =>
    Json(portal.Seed.SecureAreaNews.Where(n => n.VisibleOnDashboard || n.BannerOnDashboard || n.PopupOnDashboard).OrderByDescending(n => n.NewsDate)));

// ---------------------------------------------------------------- Person

Anstellung Dashboard(Anstellung employment)
{
    employment.BusinessCases = portal.Seed.BusinessCaseTypes.Select(t => new BusinessCaseDisplay
    {
        Name = t.Name, Title = t.Title, Description = t.Description, Icon = t.Icon, Book = t.Book, WebOnly = t.WebOnly,
        Steps = t.Steps.Select((s, i) => new BusinessCaseStepDisplay { Number = i + 1, Title = s.Title }).ToList(),
    }).ToList();
    employment.Activities = portal.Seed.BusinessCases
        .Where(c => c.AnstID == employment.AnstID && c.Status != BusinessCaseStatus.Deleted)
        .OrderByDescending(c => c.ModifiedDate ?? c.CreatedDate)
        .Select(c =>
        {
            var type = portal.CaseTypeOf(c);
            return new Activity
            {
                Type = ActivityType.BusinessCase, Id = c.Id, Title = type.Title, Subtitle = (c.ModifiedDate ?? c.CreatedDate).ToString("dd.MM.yyyy"),
                Icon = type.Icon, LastModifiedDate = c.ModifiedDate ?? c.CreatedDate, IsOpen = c.Status == BusinessCaseStatus.Created,
                WebOnly = type.WebOnly, BusinessCaseStatus = c.Status, StatusText = portal.T($"Andere.BusinessCase.Status.{c.Status}"),
            };
        }).ToList();
    var account = portal.Seed.Accounts.FirstOrDefault(a => a.AnstID == employment.AnstID);
    foreach (var form in employment.DashboardForms.Where(f => f.Name == "Konto" && account != null))
        form.Grid = DataGridDisplay.FromDataGrid(account.Grid);
    return employment;
}

app.MapGet("/api/Person", () => { lock (portal.Lock) return Json(portal.Seed.Employments.Select(Dashboard).ToList()); });
app.MapGet("/api/Person/{anstid:int}", (int anstid) =>
{
    lock (portal.Lock)
    {
        var employment = portal.Employment(anstid);
        return employment == null ? NotFound("Employment") : Json(Dashboard(employment));
    }
});
app.MapGet("/api/Person/{anstid:int}/Konto", (int anstid) =>
{
    lock (portal.Lock)
    {
        var account = portal.Seed.Accounts.FirstOrDefault(a => a.AnstID == anstid);
        return account == null ? NotFound("Account") : Json(account.Grid);
    }
});
app.MapGet("/api/Person/{anstid:int}/timelineitems", (int anstid) =>
{
    lock (portal.Lock)
        return Json(portal.Seed.BusinessCases.Where(c => c.AnstID == anstid && c.Status != BusinessCaseStatus.Deleted)
            .OrderByDescending(c => c.ModifiedDate ?? c.CreatedDate)
            .Select(c => new TimelineItem
            {
                Icon = portal.CaseTypeOf(c).Icon,
                Titel = $"{portal.CaseTypeOf(c).Title}: {portal.T($"Andere.BusinessCase.Status.{c.Status}")}",
                Date = c.ModifiedDate ?? c.CreatedDate,
            }).ToList());
});

// A report is a PDF of the employment's data (and the report's input, if it has one).
IResult Report(int anstid, string reportName, PostedForm posted)
{
    var employment = portal.Employment(anstid);
    var report = employment?.ReportForms.FirstOrDefault(r => string.Equals(r.Name, reportName, StringComparison.OrdinalIgnoreCase));
    if (report == null)
        return NotFound("Report");
    var lines = new List<(string, string)> { ("", employment.Titel), ("", employment.Subtitel), ("", "") };
    if (report.Input != null && posted != null)
    {
        var input = Portal.Clone(report.Input);
        Forms.Apply(portal, input, posted);
        var (valid, result) = Forms.Check(portal, input);
        if (!valid)
            return Results.Text(Forms.OnChangeBody(null, result), "application/json; charset=utf-8", null, 400);
        lines.AddRange(input.Fields.Where(f => f.Visible).Select(Forms.Line));
        lines.Add(("", ""));
    }
    lines.AddRange(employment.ProfileInfo.Select(p => (p.Key, $"{p.Value}")));
    foreach (var form in employment.DashboardForms.Where(f => f.Form != null))
    {
        lines.Add(("", ""));
        lines.Add(("", form.Title));
        lines.AddRange(form.Form.Fields.Where(f => f.Visible && f.Type != DataField.FieldType.TextBox_File).Select(Forms.Line));
    }
    var account = portal.Seed.Accounts.FirstOrDefault(a => a.AnstID == anstid);
    if (account != null)
    {
        lines.Add(("", ""));
        lines.AddRange(account.Grid.Rows.Select(r => ("", string.Join("   ", r.Fields.Select(f => f.DisplayValue)))));
    }
    var title = report.Titel ?? report.Name;
    var blob = portal.AddBlob($"{title} {DateTime.Now:yyyy-MM-dd}.pdf", "application/pdf", Pdf.Build(title, lines));
    return Json(portal.FileContentOf(blob));
}

app.MapGet("/api/Person/{anstid:int}/report/{reportName}", (int anstid, string reportName) =>
{
    lock (portal.Lock)
        return Report(anstid, reportName, null);
});
app.MapPost("/api/Person/{anstid:int}/report/{reportName}", async (int anstid, string reportName, HttpRequest request) =>
{
    var posted = await Forms.Read(request);
    lock (portal.Lock)
        return Report(anstid, reportName, posted);
});

// ---------------------------------------------------------------- Notification

app.MapGet("/api/Notification", () =>
{
    lock (portal.Lock)
        return Json(portal.Seed.Notifications.Where(n => n.ReadDate == null).OrderByDescending(n => n.CreatedDate).ToList());
});
IResult MarkRead(Func<Notification, bool> match)
{
    bool changed;
    lock (portal.Lock)
        changed = portal.MarkRead(match);
    if (changed)
        Notify(EventType.Notification);
    return Results.Ok();
}
app.MapPost("/api/Notification/read/{id:int}", (int id) => MarkRead(n => n.Id == id));
app.MapPost("/api/Notification/readall", () => MarkRead(n => true));
app.MapPost("/api/Notification/readalloftype/{type}", (string type) =>
    Enum.TryParse<Notification.NotificationReferenceType>(type, true, out var t) ? MarkRead(n => n.ReferenceType == t) : NotFound("Type"));
app.MapPost("/api/Notification/readbyresourceid/{type}/{id:int}", (string type, int id) =>
    Enum.TryParse<Notification.NotificationReferenceType>(type, true, out var t) ? MarkRead(n => portal.Refers(n, t, id)) : NotFound("Type"));

// ---------------------------------------------------------------- StorageFile

// The folders above a file, e.g. "Korrespondenz / 2026"; the app shows it with search hits.
string FolderPath(FileRecord file)
{
    var parent = portal.Seed.StorageFiles.FirstOrDefault(f => f.Id == file.ParentId && f.IsDirectory);
    return parent == null ? "" : (FolderPath(parent) + " / " + parent.FileName).TrimStart(' ', '/');
}
StorageFileDisplay FileDisplay(FileRecord file) => new()
{
    Path = FolderPath(file),
    Id = file.Id, ParentId = file.ParentId, CreatedDate = file.CreatedDate, DisplayDate = file.CreatedDate, IsDirectory = file.IsDirectory,
    IsNew = portal.IsUnread(Notification.NotificationReferenceType.StorageFile, file.Id),
    FileName = file.FileName, Description = file.Description, Description2 = file.Description2, FilterKey = file.FilterKey,
    Children = portal.Seed.StorageFiles.Where(c => c.InTree && c.ParentId == file.Id && file.IsDirectory).Select(FileDisplay).ToList(),
};
app.MapGet("/api/StorageFile", () =>
{
    lock (portal.Lock)
        return Json(portal.Seed.StorageFiles.Where(f => f.InTree && f.ParentId == 0).Select(FileDisplay).ToList());
});
app.MapGet("/api/StorageFile/{id:int}/content", (int id) =>
{
    lock (portal.Lock)
    {
        var file = portal.Seed.StorageFiles.FirstOrDefault(f => f.Id == id && !f.IsDirectory);
        return file == null ? NotFound("File") : Json(portal.FileContentOf(file.ResourceId));
    }
});

// ---------------------------------------------------------------- MessageExchange

MessageExchangePostBox PostBox()
{
    var box = new MessageExchangePostBox
    {
        SubjectTypeValues = portal.Seed.Employments
            .Select(e => new MessageExchangeSubjectDisplay { STID = e.STID, AnstID = e.AnstID, Display = $"{e.Titel}, {e.Subtitel}" }).ToList(),
        Contacts = portal.Seed.Contacts,
    };
    foreach (var subject in portal.Seed.MessageSubjects.OrderByDescending(s => s.Messages.Max(m => m.CreatedDate)))
    {
        var employment = portal.Employment(subject.AnstID);
        box.MessageSubjects.Add(new MessageExchangeDisplay
        {
            SubjectId = subject.SubjectId, SubjectText = subject.SubjectText, Archived = subject.Archived,
            ModifiedDate = subject.Messages.Max(m => m.CreatedDate),
            HasNotification = portal.IsUnread(Notification.NotificationReferenceType.MessageExchange, subject.SubjectId),
            SubjectInfo = new Dictionary<string, object> { ["titel"] = employment?.Titel, ["subtitel"] = employment?.Subtitel },
            Messages = subject.Messages.OrderByDescending(m => m.CreatedDate).Select(m => new MessageExchangeDetailDisplay
            {
                Id = m.Id, MessageText = m.MessageText, CreatedUserText = m.CreatedUserText, CreatedDate = m.CreatedDate, IsFromUser = m.IsFromUser, IsFromAdmin = !m.IsFromUser,
                Files = m.FileIds.Select(id => FileDisplay(portal.Seed.StorageFiles.First(f => f.Id == id))).ToList(),
            }).ToList(),
        });
    }
    return box;
}
app.MapGet("/api/MessageExchange/postbox", () => { lock (portal.Lock) return Json(PostBox()); });

const long MaxUpload = 10 * 1024 * 1024;
string[] allowedExtensions = { ".pdf", ".jpg", ".jpeg", ".png", ".txt" };
void CheckMessage(Dictionary<string, string[]> errors, string messageText, IEnumerable<MessageExchangeFile> files)
{
    if (string.IsNullOrWhiteSpace(messageText))
        AddError(errors, "MessageText", portal.T("Andere.Validierung.AngabeErforderlich"));
    foreach (var file in files ?? Enumerable.Empty<MessageExchangeFile>())
    {
        var key = $"Files:{file.Name}";
        if (!allowedExtensions.Contains(Path.GetExtension(file.Name ?? "").ToLowerInvariant()))
            AddError(errors, key, portal.T("Andere.Validierung.DateitypNichtErlaubt"));
        if (file.Length <= 0)
            AddError(errors, key, portal.T("Andere.Validierung.DateiLeer"));
        else if (file.Length > MaxUpload)
            AddError(errors, key, portal.T("Andere.Validierung.DateiZuGross"));
    }
}
void CheckNewSubject(Dictionary<string, string[]> errors, SendMessageExchange message)
{
    if (message.Subject == null || portal.Employment(message.Subject.AnstID) == null)
        AddError(errors, "Subject", portal.T("Andere.Validierung.AngabeErforderlich"));
    if (string.IsNullOrWhiteSpace(message.SubjectText))
        AddError(errors, "SubjectText", portal.T("Andere.Validierung.AngabeErforderlich"));
    CheckMessage(errors, message.Message?.MessageText, message.Message?.Files);
}
// The send routes take multipart (subject.*, subjectText, messageText, files[]) or the JSON of the model.
async Task<SendMessageExchange> ReadMessage(HttpRequest request)
{
    if (!request.HasFormContentType)
        return await Body<SendMessageExchange>(request);
    var form = await request.ReadFormAsync();
    var message = new SendMessageExchange
    {
        Subject = int.TryParse(form["subject.anstID"], out var anstid)
            ? new MessageExchangeSubject { STID = int.TryParse(form["subject.stid"], out var stid) ? stid : 0, AGID = int.TryParse(form["subject.agid"], out var agid) ? agid : 0, AnstID = anstid }
            : null,
        SubjectText = form["subjectText"],
        Message = new SendMessageExchangeDetail { MessageText = form["messageText"] },
    };
    foreach (var file in form.Files)
    {
        using var stream = new MemoryStream();
        await file.CopyToAsync(stream);
        message.Message.Files.Add(new MessageExchangeFile { Name = Forms.FileName(file), ContentType = file.ContentType, Length = stream.Length, Contents = stream.ToArray() });
    }
    return message;
}
MessageRecord AddMessage(SendMessageExchangeDetail detail) => new()
{
    Id = portal.NextId(), MessageText = detail.MessageText, CreatedUserText = portal.User.DisplayName, CreatedDate = DateTime.Now, IsFromUser = true,
    FileIds = (detail.Files ?? new List<MessageExchangeFile>()).Select(f => portal.AddFile(f.Name, f.ContentType, f.Contents ?? Array.Empty<byte>(), inTree: false).Id).ToList(),
};

app.MapPost("/api/MessageExchange/validate-new", async (HttpRequest request) =>
{
    var message = await Body<SendMessageExchange>(request) ?? new SendMessageExchange();
    var errors = Errors();
    lock (portal.Lock)
        CheckNewSubject(errors, message);
    return errors.Count > 0 ? BadRequest(errors) : Results.Ok();
});
app.MapPost("/api/MessageExchange/new", async (HttpRequest request) =>
{
    var message = await ReadMessage(request) ?? new SendMessageExchange();
    var errors = Errors();
    lock (portal.Lock)
    {
        CheckNewSubject(errors, message);
        if (errors.Count > 0)
            return BadRequest(errors);
        portal.Seed.MessageSubjects.Add(new SubjectRecord
        {
            SubjectId = portal.NextId(), AnstID = message.Subject.AnstID, SubjectText = message.SubjectText,
            Messages = { AddMessage(message.Message) },
        });
    }
    Notify(EventType.MessageExchange);
    return Results.Ok();
});
app.MapPost("/api/MessageExchange/subject/{subjectId:int}/validate-new", async (int subjectId, HttpRequest request) =>
{
    var detail = await Body<SendMessageExchangeDetail>(request) ?? new SendMessageExchangeDetail();
    var errors = Errors();
    lock (portal.Lock)
    {
        if (portal.Seed.MessageSubjects.All(s => s.SubjectId != subjectId))
            return NotFound("Subject");
        CheckMessage(errors, detail.MessageText, detail.Files);
    }
    return errors.Count > 0 ? BadRequest(errors) : Results.Ok();
});
app.MapPost("/api/MessageExchange/subject/{subjectId:int}/new", async (int subjectId, HttpRequest request) =>
{
    var detail = (request.HasFormContentType ? (await ReadMessage(request)).Message : await Body<SendMessageExchangeDetail>(request)) ?? new SendMessageExchangeDetail();
    var errors = Errors();
    lock (portal.Lock)
    {
        var subject = portal.Seed.MessageSubjects.FirstOrDefault(s => s.SubjectId == subjectId);
        if (subject == null)
            return NotFound("Subject");
        CheckMessage(errors, detail.MessageText, detail.Files);
        if (errors.Count > 0)
            return BadRequest(errors);
        subject.Messages.Add(AddMessage(detail));
        subject.Archived = false;
    }
    Notify(EventType.MessageExchange);
    return Results.Ok();
});

// ---------------------------------------------------------------- DocumentTransfer

DocumentTransferSubjectDisplay TransferSubject(int anstid)
{
    var e = portal.Employment(anstid);
    return new DocumentTransferSubjectDisplay { STID = e?.STID ?? 0, AnstID = anstid, Display = e == null ? null : $"{e.Titel}, {e.Subtitel}" };
}
app.MapGet("/api/DocumentTransfer/dashboard", () =>
{
    lock (portal.Lock)
        return Json(new DocumentTransferDashboard
        {
            SubjectTypeValues = portal.Seed.Employments.Select(e => TransferSubject(e.AnstID)).ToList(),
            DocumentTransfers = portal.Seed.DocumentTransfers.OrderByDescending(t => t.CreatedDate).Select(t => new DocumentTransferDisplay
            {
                DocumentTransferId = t.Id, CreatedDate = t.CreatedDate, LastModifiedDate = t.LastModifiedDate, Subject = TransferSubject(t.AnstID),
                SubjectText = t.SubjectText, Name = portal.Seed.StorageFiles.First(f => f.Id == t.OriginalFileId).FileName,
                Sign = t.Sign?.Sign == true, SignQuality = t.Sign?.Sign == true ? portal.T($"Andere.DocumentTransfer.Beweiskraft_{t.Sign.Quality}") : null,
                Signees = t.Sign?.Sign != true ? null
                    : t.Sign.WhoSigns == DocumentTransferSignWhoSigns.Me_and_my_partner ? $"{portal.User.DisplayName}, {t.Sign.PartnerEmail}" : portal.User.DisplayName,
                SignStatus = t.Sign?.Sign != true ? null : portal.T(t.SignedFileId == null ? "Andere.DocumentTransfer.Signatur.Offen" : "Andere.DocumentTransfer.Signatur.Signiert"),
                Status = t.Status, StatusText = portal.T($"Andere.DocumentTransfer.Status.{t.Status}"),
                ProcessDate = t.ProcessDate, ProcessRemark = t.ProcessRemark,
            }).ToList(),
        });
});
Dictionary<string, string[]> CheckTransfer(SendDocumentTransfer transfer)
{
    var errors = Errors();
    var required = portal.T("Andere.Validierung.AngabeErforderlich");
    if (transfer.Subject == null || portal.Employment(transfer.Subject.AnstID) == null)
        AddError(errors, "Subject", required);
    if (string.IsNullOrWhiteSpace(transfer.SubjectText))
        AddError(errors, "SubjectText", required);
    if (transfer.File == null || string.IsNullOrEmpty(transfer.File.Name))
        AddError(errors, "File", required);
    else if (transfer.File.Length <= 0 || transfer.File.Contents == null || transfer.File.Contents.Length == 0)
        AddError(errors, "File", portal.T("Andere.Validierung.DateiLeer"));
    else if (transfer.File.Length > 2 * MaxUpload)
        AddError(errors, "File", portal.T("Andere.Validierung.DateiZuGross"));
    else if (!string.Equals(Path.GetExtension(transfer.File.Name), ".pdf", StringComparison.OrdinalIgnoreCase))
        AddError(errors, "File", portal.T("Andere.Validierung.DateitypNichtErlaubt"));
    if (transfer.Sign?.Sign == true)
    {
        if (!(portal.Seed.LayoutSettings.GetValueOrDefault("IsDocumentTransferSkribbleEnabled") is true))
            AddError(errors, "Sign", portal.T("Andere.Validierung.UngueltigerWert"));
        if (transfer.Sign.WhoSigns == null)
            AddError(errors, "Sign.WhoSigns", required);
        if (transfer.Sign.WhoSigns == DocumentTransferSignWhoSigns.Me_and_my_partner
            && (string.IsNullOrWhiteSpace(transfer.Sign.PartnerEmail) || !transfer.Sign.PartnerEmail.Contains('@')))
            AddError(errors, "Sign.PartnerEmail", string.IsNullOrWhiteSpace(transfer.Sign.PartnerEmail) ? required : portal.T("Andere.Validierung.UngueltigerWert"));
        var accepted = $"{portal.Seed.LayoutSettings.GetValueOrDefault("DocumentTransferAcceptedSignQualities")}".Split(';');
        if (transfer.Sign.Quality == null)
            AddError(errors, "Sign.Quality", required);
        else if (!accepted.Contains($"{transfer.Sign.Quality}"))
            AddError(errors, "Sign.Quality", portal.T("Andere.Validierung.UngueltigerWert"));
    }
    return errors;
}
app.MapPost("/api/DocumentTransfer/validate-send", async (HttpRequest request) =>
{
    var transfer = await Body<SendDocumentTransfer>(request) ?? new SendDocumentTransfer();
    lock (portal.Lock)
    {
        var errors = CheckTransfer(transfer);
        return errors.Count > 0 ? BadRequest(errors) : Results.Ok();
    }
});
app.MapPost("/api/DocumentTransfer/send", async (HttpRequest request) =>
{
    var transfer = await Body<SendDocumentTransfer>(request) ?? new SendDocumentTransfer();
    lock (portal.Lock)
    {
        var errors = CheckTransfer(transfer);
        if (errors.Count > 0)
            return BadRequest(errors);
        var original = portal.AddFile(transfer.File.Name, transfer.File.ContentType, transfer.File.Contents, inTree: false);
        portal.Seed.DocumentTransfers.Add(new TransferRecord
        {
            Id = portal.NextId(), AnstID = transfer.Subject.AnstID, SubjectText = transfer.SubjectText,
            Sign = transfer.Sign?.Sign == true ? transfer.Sign : new DocumentTransferSign(),
            Status = DocumentTransferStatus.Transmitted, CreatedDate = DateTime.Now, LastModifiedDate = DateTime.Now, OriginalFileId = original.Id,
        });
    }
    Notify(EventType.DocumentTransfer);
    return Results.Ok();
});
app.MapGet("/api/DocumentTransfer/{id:int}/original-document", (int id) =>
{
    lock (portal.Lock)
    {
        var transfer = portal.Seed.DocumentTransfers.FirstOrDefault(t => t.Id == id);
        return transfer == null ? NotFound("Document transfer")
            : Json(portal.FileContentOf(portal.Seed.StorageFiles.First(f => f.Id == transfer.OriginalFileId).ResourceId));
    }
});
app.MapGet("/api/DocumentTransfer/{id:int}/signed-document", (int id) =>
{
    lock (portal.Lock)
    {
        var transfer = portal.Seed.DocumentTransfers.FirstOrDefault(t => t.Id == id);
        return transfer?.SignedFileId == null ? NotFound("Signed document")
            : Json(portal.FileContentOf(portal.Seed.StorageFiles.First(f => f.Id == transfer.SignedFileId).ResourceId));
    }
});
app.MapDelete("/api/DocumentTransfer/{id:int}", (int id) =>
{
    lock (portal.Lock)
    {
        if (portal.Seed.DocumentTransfers.RemoveAll(t => t.Id == id) == 0)
            return NotFound("Document transfer");
        portal.MarkRead(n => n.ReferenceType == Notification.NotificationReferenceType.DocumentTransfer && n.ReferenceInt == id);
    }
    Notify(EventType.DocumentTransfer);
    Notify(EventType.Notification);
    return Results.Ok();
});

// ---------------------------------------------------------------- BusinessCase

BusinessCaseEditor Editor(CaseRecord c)
{
    var type = portal.CaseTypeOf(c);
    var employment = portal.Employment(c.AnstID);
    var open = c.Status == BusinessCaseStatus.Created;
    var isLast = c.CurrentStep == type.Steps.Count;
    BusinessCaseStepEditor Step(int number) => new()
    {
        StepNumber = number, StepTitle = type.Steps[number - 1].Title, Form = c.Forms[number - 1],
        RenderMode = open && number == c.CurrentStep ? BusinessCaseStepFormRenderMode.Editor : BusinessCaseStepFormRenderMode.Display,
        Documents = number == type.Steps.Count ? c.Documents : new List<FileContent>(),
    };
    return new BusinessCaseEditor
    {
        Id = c.Id, STID = employment?.STID ?? 0, AnstID = c.AnstID, Status = c.Status,
        CreatedDate = c.CreatedDate, ModifiedDate = c.ModifiedDate, ProcessedDate = c.ProcessedDate,
        Subject = new BusinessCaseSubject { Icon = employment?.Icon, Titel = employment?.Titel, Subtitel = employment?.Subtitel },
        Name = type.Name, Title = type.Title, Icon = type.Icon, WebOnly = type.WebOnly,
        CurrentStep = c.CurrentStep, StepCount = type.Steps.Count, IsFirstStep = c.CurrentStep == 1, IsLastStep = isLast,
        IsReadOnly = !open, CanBook = open && type.Book, CanDelete = Deletable(c), CanNext = open && !isLast,
        PreviousStepEditors = Enumerable.Range(1, c.CurrentStep - 1).Select(Step).ToList(),
        CurrentStepEditor = Step(c.CurrentStep),
        OpenActivities = Dashboard(employment).Activities.Where(a => a.IsOpen && a.Id != c.Id).ToList(),
    };
}
CaseRecord Case(int id) => portal.Seed.BusinessCases.FirstOrDefault(c => c.Id == id && c.Status != BusinessCaseStatus.Deleted);
// An open case, or one transmitted and not yet processed (the person withdraws it), can be deleted.
bool Deletable(CaseRecord c) => c.Status is BusinessCaseStatus.Created or BusinessCaseStatus.Transmitted;
IResult NotOpen() => BadRequest(new ErrorMessage { Message = "The business case is not open.", TraceId = Guid.NewGuid().ToString() });
IResult FormErrors(VBScriptOnChangedResult result) => Results.Text(Forms.OnChangeBody(null, result), "application/json; charset=utf-8", null, 400);

app.MapGet("/api/BusinessCase/start/{anstid:int}/{businessCaseName}", (int anstid, string businessCaseName) =>
{
    lock (portal.Lock)
    {
        var type = portal.Seed.BusinessCaseTypes.FirstOrDefault(t => string.Equals(t.Name, businessCaseName, StringComparison.OrdinalIgnoreCase));
        if (type == null || portal.Employment(anstid) == null)
            return NotFound("Business case");
        var record = new CaseRecord { Id = portal.NextId(), AnstID = anstid, TypeName = type.Name, CreatedDate = DateTime.Now, Forms = portal.NewCaseForms(type) };
        portal.Seed.BusinessCases.Add(record);
        return Json(Editor(record));
    }
});
app.MapGet("/api/BusinessCase/{wizardId:int}", (int wizardId) =>
{
    lock (portal.Lock)
    {
        var c = Case(wizardId);
        return c == null ? NotFound("Business case") : Json(Editor(c));
    }
});
app.MapPost("/api/BusinessCase/onchange/{fieldName}/{nonce}/{wizardId:int}", async (string fieldName, string nonce, int wizardId, HttpRequest request) =>
{
    var posted = await Forms.Read(request);
    lock (portal.Lock)
    {
        var c = Case(wizardId);
        if (c == null)
            return NotFound("Business case");
        var form = Portal.Clone(c.Forms[c.CurrentStep - 1]);
        Forms.Apply(portal, form, posted);
        return Results.Text(Forms.OnChangeBody(nonce, Forms.Check(portal, form, fieldName).Result), "application/json; charset=utf-8");
    }
});
// Edit, Save and Book take the current step's form; Edit then moves on, Book books the case.
async Task<IResult> Post(int id, HttpRequest request, string action)
{
    var posted = await Forms.Read(request);
    lock (portal.Lock)
    {
        var c = Case(id);
        if (c == null)
            return NotFound("Business case");
        if (c.Status != BusinessCaseStatus.Created)
            return NotOpen();
        var type = portal.CaseTypeOf(c);
        var form = c.Forms[c.CurrentStep - 1];
        Forms.Apply(portal, form, posted);
        c.ModifiedDate = DateTime.Now;
        if (action == "save")
            return Json(Editor(c));
        var (valid, result) = Forms.Check(portal, form);
        if (!valid)
            return FormErrors(result);
        if (action == "edit" && c.CurrentStep < type.Steps.Count)
            c.CurrentStep++;
        if (action == "book")
        {
            if (!type.Book || c.CurrentStep < type.Steps.Count)
                return NotOpen();
            c.Status = BusinessCaseStatus.Booked;
            c.ProcessedDate = DateTime.Now;
            // Booking a change applies its values to the employment's profile, and a receipt is added to the last step.
            var employment = portal.Employment(c.AnstID);
            foreach (var field in c.Forms.SelectMany(f => f.Fields).Where(f => f.Name != null && employment.ProfileInfo.ContainsKey(f.Name) && !f.IsEmptyValue()))
                employment.ProfileInfo[field.Name] = field.DisplayValue;
            var lines = new List<(string, string)> { ("", employment.Titel), ("", employment.Subtitel), ("", "") };
            lines.AddRange(c.Forms.SelectMany(f => f.Fields).Where(f => f.Visible).Select(Forms.Line));
            var receipt = portal.AddBlob($"{type.Title} {c.Id}.pdf", "application/pdf", Pdf.Build(type.Title, lines));
            c.Documents.Add(portal.FileContentOf(receipt));
        }
        return Json(Editor(c));
    }
}
app.MapPost("/api/BusinessCase/edit/{id:int}", (int id, HttpRequest request) => Post(id, request, "edit"));
app.MapPost("/api/BusinessCase/save/{id:int}", (int id, HttpRequest request) => Post(id, request, "save"));
app.MapPost("/api/BusinessCase/book/{id:int}", (int id, HttpRequest request) => Post(id, request, "book"));
app.MapGet("/api/BusinessCase/back/{id:int}", (int id, int? backToStep) =>
{
    lock (portal.Lock)
    {
        var c = Case(id);
        if (c == null)
            return NotFound("Business case");
        if (c.Status != BusinessCaseStatus.Created)
            return NotOpen();
        var step = backToStep is null or < 1 ? c.CurrentStep - 1 : backToStep.Value;
        c.CurrentStep = Math.Clamp(step, 1, c.CurrentStep);
        c.ModifiedDate = DateTime.Now;
        return Json(Editor(c));
    }
});
app.MapPost("/api/BusinessCase/delete/{id:int}", (int id) =>
{
    lock (portal.Lock)
    {
        var c = Case(id);
        if (c == null)
            return NotFound("Business case");
        if (!Deletable(c))
            return NotOpen();
        c.Status = BusinessCaseStatus.Deleted;
        c.ModifiedDate = DateTime.Now;
        return Json(Editor(c));
    }
});
app.MapGet("/api/BusinessCase/download/{id:int}/{fileGuid:guid}", (int id, Guid fileGuid) =>
{
    lock (portal.Lock)
    {
        var document = portal.Seed.BusinessCases.FirstOrDefault(c => c.Id == id)?.Documents.FirstOrDefault(d => d.Id == fileGuid);
        return document == null ? NotFound("Document") : Json(portal.FileContentOf(document.Id));
    }
});
app.MapGet("/api/BusinessCase/formfile/{id:int}/{storageFileId:int}", (int id, int storageFileId) =>
{
    lock (portal.Lock)
    {
        var owned = portal.Seed.BusinessCases.FirstOrDefault(c => c.Id == id)?.Forms.SelectMany(f => f.Fields).Any(f => f.File?.StorageFileId == storageFileId) == true;
        var file = portal.Seed.StorageFiles.FirstOrDefault(f => f.Id == storageFileId);
        return !owned || file == null ? NotFound("File") : Json(portal.FileContentOf(file.ResourceId));
    }
});

// ---------------------------------------------------------------- Form

app.MapPost("/api/Form/onchange/{fieldName}/{nonce}", async (string fieldName, string nonce, HttpRequest request) =>
{
    var posted = await Forms.Read(request);
    lock (portal.Lock)
    {
        if (!portal.FormsById.TryGetValue(posted.DataFormId, out var known))
            return NotFound("Form");
        var form = Portal.Clone(known);
        Forms.Apply(portal, form, posted);
        return Results.Text(Forms.OnChangeBody(nonce, Forms.Check(portal, form, fieldName).Result), "application/json; charset=utf-8");
    }
});
app.MapGet("/api/Form/export/datagrid/{id:guid}", (Guid id) =>
{
    lock (portal.Lock)
    {
        if (!portal.GridsById.TryGetValue(id, out var grid))
            return NotFound("Grid");
        var columns = grid.Columns.Where(c => c.Visible).ToList();
        var csv = string.Join(";", columns.Select(c => c.Label)) + "\r\n" + string.Concat(grid.Rows.Select(r =>
            string.Join(";", columns.Select(c => r.Fields.FirstOrDefault(f => f.Name == c.Name)?.DisplayValue)) + "\r\n"));
        return Json(portal.FileContentOf(portal.AddBlob($"{grid.GruppeForm ?? "Export"}.csv", "text/csv", System.Text.Encoding.UTF8.GetBytes(csv))));
    }
});

// ---------------------------------------------------------------- Settings

DataForm CurrentValues(SettingsDefinition definition)
{
    var form = Portal.Clone(definition.CurrentValues);
    foreach (var field in form.Fields)
        if (portal.User.Values.TryGetValue(field.Name ?? "", out var value))
            field.Value = value;
        else if (field.Name == "ZweiFaktor")
            field.Value = $"{portal.User.TwoFactorSecret != null}";
    return form;
}
WizardEditorBase WizardEditor(SettingsWizard wizard)
{
    var definition = portal.Seed.SettingsEditors.First(d => d.Type == wizard.Type);
    var step = definition.Steps[wizard.CurrentStep - 1];
    return new WizardEditorBase
    {
        Id = wizard.Id, IsFinished = wizard.IsFinished, CurrentStep = wizard.CurrentStep, CurrentStepTitle = step.Title,
        CurrentStepDescription = step.Description, CurrentStepForm = wizard.Forms[wizard.CurrentStep - 1],
        CurrentStepErrors = new List<string>(), StepTitles = definition.Steps.Select(s => s.Title).ToList(),
    };
}
// Field names carry the rules: a *Wiederholen field repeats the field before it, Kennwort/AltesKennwort is the current
// password, Code is the authenticator app's code for the wizard's new secret.
void CheckSettingsFields(DataForm form, VBScriptOnChangedResult result, string secret)
{
    foreach (var field in form.Fields.Where(f => f.Name != null && !f.IsEmptyValue()))
    {
        var text = $"{field.Value}";
        var errors = result.DataFormResult.Fields.First(r => r.Name == field.Name).ValidationErrors;
        if (field.Name.EndsWith("Wiederholen") && text != $"{form.Fields.TakeWhile(f => f != field).LastOrDefault()?.Value}")
            errors.Add(portal.T("Andere.Validierung.Wiederholung"));
        if (field.Name is "Kennwort" or "AltesKennwort" && text != portal.User.Password)
            errors.Add(portal.T("Andere.Validierung.KennwortFalsch"));
        if (field.Name == "NeuesKennwort" && text.Length < 8)
            errors.Add(string.Format(portal.T("Andere.Validierung.MinLaenge"), 8));
        if (field.Name.EndsWith("Email") && !text.Contains('@'))
            errors.Add(portal.T("Andere.Validierung.UngueltigerWert"));
        if (field.Name == "Code" && !Totp.Check(secret, text))
            errors.Add(portal.T("Andere.Login.Code.Fehler"));
    }
}

app.MapGet("/api/Settings/editors", (HttpRequest request) =>
{
    lock (portal.Lock)
        return Json(portal.Seed.SettingsEditors.Select(d => new SettingsEditor
        {
            Type = d.Type, Title = d.Title, Description = d.Description, ButtonText = d.ButtonText, CurrentValues = CurrentValues(d),
            RedirectUri = d.RedirectUri == null ? null : $"{request.Scheme}://{request.Host}{d.RedirectUri}",
        }).ToList());
});
app.MapPost("/api/Settings/{type}/startwizard", (string type) =>
{
    lock (portal.Lock)
    {
        var definition = portal.Seed.SettingsEditors.FirstOrDefault(d => d.Type == type);
        if (definition == null)
            return NotFound("Settings editor");
        var wizard = new SettingsWizard { Id = Guid.NewGuid(), Type = type, Forms = definition.Steps.Select(s => Portal.Clone(s.Form)).ToList() };
        foreach (var form in wizard.Forms)
        {
            form.DataFormId = Guid.NewGuid();
            foreach (var field in form.Fields.Where(f => !(f.Name ?? "").Contains("Kennwort")))
                if (portal.User.Values.TryGetValue(field.Name ?? "", out var value))
                    field.Value = value;
            // A QRCode field hands a new two-factor secret to the authenticator app.
            foreach (var field in form.Fields.Where(f => f.Type == DataField.FieldType.QRCode))
                field.Tag = Totp.Url(portal.User.UserName, wizard.Secret ??= Totp.NewSecret());
            portal.FormsById[form.DataFormId] = form;
        }
        portal.Wizards[wizard.Id] = wizard;
        return Json(WizardEditor(wizard));
    }
});
app.MapPost("/api/Settings/{type}/{wizardId:guid}/next", async (string type, Guid wizardId, HttpRequest request) =>
{
    var posted = await Forms.Read(request);
    lock (portal.Lock)
    {
        if (!portal.Wizards.TryGetValue(wizardId, out var wizard) || wizard.Type != type || wizard.IsFinished)
            return NotFound("Wizard");
        var form = wizard.Forms[wizard.CurrentStep - 1];
        Forms.Apply(portal, form, posted);
        var (_, result) = Forms.Check(portal, form);
        CheckSettingsFields(form, result, wizard.Secret);
        if (!result.IsValidForm)
            return FormErrors(result);
        if (wizard.CurrentStep < wizard.Forms.Count)
        {
            wizard.CurrentStep++;
            return Json(WizardEditor(wizard));
        }
        // The last step: the values (and a new two-factor secret) become the user's.
        wizard.IsFinished = true;
        portal.User.TwoFactorSecret = wizard.Secret ?? portal.User.TwoFactorSecret;
        foreach (var field in wizard.Forms.SelectMany(f => f.Fields).Where(f => f.Name != null && f.Enabled && f.Name != "Code" && f.Type != DataField.FieldType.QRCode))
        {
            if (field.Name == "NeuesKennwort")
            {
                portal.User.Password = $"{field.Value}";
                portal.User.MustChangePassword = false;
            }
            else if (!field.Name.Contains("Kennwort") && !field.Name.EndsWith("Wiederholen"))
                portal.User.Values[field.Name] = field.DisplayValue;
        }
        portal.Wizards.Remove(wizardId);
        return Json(WizardEditor(wizard));
    }
});
// A settings editor's own page (its RedirectUri) for the web session of a sign-in (else the sign-in page): the
// editor's text and a link to its resource, whose click asks the app to open it (jsBridge, onResourceClicked).
app.MapGet("/einstellungen/{name}", (HttpRequest request) =>
{
    Func<string, string> e = WebUtility.HtmlEncode;
    lock (portal.Lock)
    {
        var definition = portal.Seed.SettingsEditors.FirstOrDefault(d => d.RedirectUri == request.Path.Value);
        if (definition == null)
            return NotFound("Page");
        if (!portal.Sessions.Contains(request.Cookies["PortalSession"] ?? ""))
            return Results.Redirect("/?client=spm");
        var resource = Resource(definition.ResourceId, portal.User.Language);
        var click = JsonConvert.SerializeObject(new { action = "onResourceClicked", resourceId = resource.Id, language = portal.User.Language });
        return Results.Content($"""
            <!DOCTYPE html>
            <html><head><meta charset="utf-8"><title>{e(definition.Title)}</title></head>
            <body>
            <h1>{e(definition.Title)}</h1>
            <p>{e(definition.Description)}</p>
            <p><a href="#" onclick="jsBridge.invokeAction('{e(click)}')">{e(resource.FileName ?? resource.Url ?? resource.Mail ?? resource.Tel)}</a></p>
            </body></html>
            """, "text/html; charset=utf-8");
    }
});
app.MapPost("/api/Settings/{type}/{wizardId:guid}/back", (string type, Guid wizardId) =>
{
    lock (portal.Lock)
    {
        if (!portal.Wizards.TryGetValue(wizardId, out var wizard) || wizard.Type != type)
            return NotFound("Wizard");
        wizard.CurrentStep = Math.Max(1, wizard.CurrentStep - 1);
        return Json(WizardEditor(wizard));
    }
});

// ---------------------------------------------------------------- Resource

app.MapGet("/api/resource/file/{id:guid}", (Guid id) =>
{
    lock (portal.Lock)
        return portal.Blobs.TryGetValue(id, out var blob) ? Results.Bytes(blob.Bytes, blob.ContentType) : NotFound("File");
});
// A resource in the language, else in the portal's default language, else in any.
ResourceRecord Resource(int id, string language)
{
    var items = portal.Seed.Resources.Where(r => r.Id == id).ToList();
    return items.FirstOrDefault(r => string.Equals(r.Language, language, StringComparison.OrdinalIgnoreCase))
        ?? items.FirstOrDefault(r => r.Language == portal.Seed.Descriptor.DefaultLanguage) ?? items.FirstOrDefault();
}
app.MapGet("/api/resource/{id:int}/{language}", (int id, string language) =>
{
    lock (portal.Lock)
    {
        var item = Resource(id, language);
        if (item == null)
            return NotFound("Resource");
        return Json(new ResourceContent
        {
            Type = item.Type, File = item.Type == ResourceType.File ? portal.FileContentOf(item.ResourceId) : null,
            Url = item.Url, Mail = item.Mail, Tel = item.Tel,
        });
    }
});

app.Run();

/// <summary>The hub the app listens on for "notify" (one EventType as an int). It invokes nothing on it.</summary>
public class EventHub : Hub
{
    /// <summary>The open connections, which a sign-out closes.</summary>
    public static readonly System.Collections.Concurrent.ConcurrentDictionary<string, HubCallerContext> Connections = new();

    public override Task OnConnectedAsync()
    {
        Connections[Context.ConnectionId] = Context;
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception exception)
    {
        Connections.TryRemove(Context.ConnectionId, out _);
        return base.OnDisconnectedAsync(exception);
    }
}
