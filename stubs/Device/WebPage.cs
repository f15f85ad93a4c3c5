// Stand-in for what a browser engine makes of a page, for a web view that draws nothing: a small
// hand-written HTML reader gives the page's title, its visible text, its forms with their fields
// (which can be filled in and turned into the request a submit would send), its links (and buttons
// outside forms whose click makes a call), and the NAME.METHOD('…') calls that its inline scripts and
// its links' onclick attributes make. No script runs, no style is applied.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

namespace DeviceStandIn
{
    public class WebPage
    {
        static readonly HashSet<string> voidElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr" };
        static readonly HashSet<string> blockElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "address", "article", "aside", "blockquote", "br", "dd", "div", "dl", "dt", "fieldset", "figcaption", "figure", "footer",
              "form", "h1", "h2", "h3", "h4", "h5", "h6", "header", "hr", "li", "main", "nav", "ol", "p", "pre", "section", "table",
              "tr", "ul", "legend", "label", "caption", "body", "td", "th" };
        static readonly HashSet<string> silentElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "head", "script", "style", "noscript", "template", "select", "button", "option", "textarea", "title" };
        static readonly HashSet<string> selfClosingSiblings = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "li", "option", "p", "tr", "td", "th", "dt", "dd" };

        readonly List<WebForm> forms = new List<WebForm>();
        readonly List<WebLink> links = new List<WebLink>();
        readonly List<ScriptCall> scriptCalls = new List<ScriptCall>();

        public WebPage(string url, string html, HttpResponseMessage response = null)
            : this(new Uri(url, UriKind.Absolute), html, response)
        {
        }

        public WebPage(Uri url, string html, HttpResponseMessage response = null)
        {
            Url = response?.RequestMessage?.RequestUri ?? url;
            Html = html ?? "";
            StatusCode = response == null ? 0 : (int)response.StatusCode;
            Read();
        }

        /// <summary>The page's address (after redirects, when the response is given).</summary>
        public Uri Url { get; }
        public string Html { get; }
        /// <summary>The response's HTTP status, 0 when no response was given.</summary>
        public int StatusCode { get; }
        public string Title { get; private set; } = "";
        /// <summary>The visible text, one line per block; scripts, styles, hidden elements and form controls (and their labels) left out.</summary>
        public string Text { get; private set; } = "";
        public IReadOnlyList<WebForm> Forms => forms;
        public IReadOnlyList<WebLink> Links => links;
        /// <summary>Every NAME.METHOD('…') call with one string argument in the page's inline scripts, in page order.</summary>
        public IReadOnlyList<ScriptCall> ScriptCalls => scriptCalls;

        /// <summary>Sets the form's first field of this name (a radio button: the one with this value).</summary>
        public void SetField(int formIndex, string name, string value)
        {
            var fields = forms[formIndex].Fields.Where(f => f.Name == name).ToList();
            if (fields.Count == 0)
                throw new ArgumentException($"The form has no field {name}.", nameof(name));
            var radio = fields.FirstOrDefault(f => f.Type == "radio" && f.Value == value);
            (radio ?? fields[0]).Set(value);
        }

        /// <summary>The request that submitting the form sends: GET with the fields as the query, or POST with them URL-encoded.</summary>
        public HttpRequestMessage BuildSubmit(int formIndex, WebField submitter = null)
        {
            var form = forms[formIndex];
            submitter = submitter ?? form.Fields.FirstOrDefault(f => f.IsSubmit);
            var pairs = new List<KeyValuePair<string, string>>();
            foreach (var field in form.Fields)
            {
                // A field is left out only when its own disabled attribute is set. A browser also
                // leaves out controls inside a disabled fieldset, but a fieldset's disabled
                // attribute has no effect here.
                if (field.Disabled || string.IsNullOrEmpty(field.Name))
                    continue;
                switch (field.Type)
                {
                    case "checkbox":
                    case "radio":
                        if (field.Checked)
                            pairs.Add(Pair(field.Name, field.Value ?? "on"));
                        break;
                    case "submit":
                    case "image":
                    case "button":
                    case "reset":
                        if (field == submitter && field.IsSubmit)
                            pairs.Add(Pair(field.Name, field.Value ?? ""));
                        break;
                    case "file":
                        break;
                    case "select":
                        var selected = field.Options.Where(o => o.Selected).ToList();
                        if (selected.Count == 0 && field.Options.Count > 0 && !field.Multiple)
                            selected.Add(field.Options[0]);
                        pairs.AddRange(selected.Select(o => Pair(field.Name, o.Value)));
                        break;
                    default:
                        pairs.Add(Pair(field.Name, field.Value ?? ""));
                        break;
                }
            }

            // The form's enctype attribute is never read, so a POST always goes URL-encoded here.
            // A browser sends multipart/form-data or text/plain when the form's enctype asks for
            // it.
            if (form.Method == "POST")
                return new HttpRequestMessage(HttpMethod.Post, form.Action) { Content = new FormUrlEncodedContent(pairs) };
            var query = string.Join("&", pairs.Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value)));
            return new HttpRequestMessage(HttpMethod.Get, new UriBuilder(form.Action) { Query = query, Fragment = "" }.Uri);
        }

        static KeyValuePair<string, string> Pair(string key, string value) => new KeyValuePair<string, string>(key, value);

        static readonly Regex callPattern = new Regex(
            @"([A-Za-z_$][\w$]*)\s*\.\s*([A-Za-z_$][\w$]*)\s*\(\s*('(?:[^'\\]|\\.)*'|""(?:[^""\\]|\\.)*"")\s*\)",
            RegexOptions.Singleline);

        /// <summary>The NAME.METHOD('…') calls in a script, the argument unescaped as JavaScript would.</summary>
        public static IReadOnlyList<ScriptCall> FindScriptCalls(string script)
        {
            var calls = new List<ScriptCall>();
            // The pattern runs over the raw script text. A call inside a JavaScript comment or in
            // a branch that never runs is still listed, and a call built at run time is missed,
            // whereas a browser makes only the calls the script actually executes.
            foreach (Match m in callPattern.Matches(script ?? ""))
            {
                var literal = m.Groups[3].Value;
                calls.Add(new ScriptCall(m.Groups[1].Value, m.Groups[2].Value, UnescapeJs(literal.Substring(1, literal.Length - 2))));
            }
            return calls;
        }

        /// <summary>The value of a JavaScript string literal's body.</summary>
        public static string UnescapeJs(string body)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < body.Length; i++)
            {
                char c = body[i];
                if (c != '\\' || i + 1 >= body.Length)
                {
                    sb.Append(c);
                    continue;
                }
                char e = body[++i];
                switch (e)
                {
                    // Legacy octal escapes are not read as numbers here. A digit after a backslash
                    // is kept as that digit, so \1 gives "1", and \0 gives a NUL before any digits
                    // that follow. Outside strict code, JavaScript reads \1 as U+0001 and \01 as
                    // one character.
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'v': sb.Append('\v'); break;
                    case '0': sb.Append('\0'); break;
                    case '\r': if (i + 1 < body.Length && body[i + 1] == '\n') i++; break;
                    case '\n': break;
                    case 'x' when i + 2 < body.Length && IsHex(body, i + 1, 2):
                        sb.Append((char)Convert.ToInt32(body.Substring(i + 1, 2), 16));
                        i += 2;
                        break;
                    case 'u' when i + 1 < body.Length && body[i + 1] == '{' && body.IndexOf('}', i) > 0:
                        int close = body.IndexOf('}', i);
                        sb.Append(char.ConvertFromUtf32(Convert.ToInt32(body.Substring(i + 2, close - i - 2), 16)));
                        i = close;
                        break;
                    case 'u' when i + 4 < body.Length && IsHex(body, i + 1, 4):
                        sb.Append((char)Convert.ToInt32(body.Substring(i + 1, 4), 16));
                        i += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            return sb.ToString();
        }

        static bool IsHex(string s, int start, int count)
        {
            for (int i = start; i < start + count; i++)
                if (!Uri.IsHexDigit(s[i]))
                    return false;
            return true;
        }

        // ---- the reader ----

        sealed class Frame
        {
            public string Name;
            public bool Silent;
            public WebForm Form;
            public WebField Field;    // a select, button or textarea being read
            public WebOption Option;
            public WebLink Link;
            public Piece Label;       // a label whose text is being read
            public string LabelFor;
        }

        sealed class Piece
        {
            public StringBuilder Text = new StringBuilder();
            public bool UsedAsLabel;
            public bool Break;
        }

        void Read()
        {
            var stack = new List<Frame>();
            var pieces = new List<Piece>();
            var labelsById = new Dictionary<string, Piece>(StringComparer.Ordinal);
            var fieldLabels = new List<(WebField Field, string Id, Piece Enclosing)>();
            var scripts = new List<string>();
            string html = Html;
            int pos = 0;

            Piece Current()
            {
                if (pieces.Count == 0 || pieces[pieces.Count - 1].Break || pieces[pieces.Count - 1].UsedAsLabel)
                    pieces.Add(new Piece());
                return pieces[pieces.Count - 1];
            }
            void LineBreak() => pieces.Add(new Piece { Break = true });
            Frame Find(Func<Frame, bool> which) { for (int i = stack.Count - 1; i >= 0; i--) if (which(stack[i])) return stack[i]; return null; }
            WebForm CurrentForm() => Find(f => f.Form != null)?.Form;
            bool Silent() => stack.Any(f => f.Silent);

            void AddField(WebField field, Dictionary<string, string> attrs)
            {
                // Only controls inside an open form element are kept. A browser also keeps
                // controls outside any form, and it joins a control to the form that its form
                // attribute names by id; here both kinds are dropped.
                var form = CurrentForm();
                if (form == null)
                    return;
                field.Form = form;
                field.Index = form.FieldList.Count;
                form.FieldList.Add(field);
                attrs.TryGetValue("id", out var id);
                var enclosing = Find(f => f.Label != null);
                fieldLabels.Add((field, id, enclosing?.LabelFor == null ? enclosing?.Label : null));
            }

            void AddText(string raw)
            {
                var text = Regex.Replace(WebUtility.HtmlDecode(raw), @"\s+", " ");
                if (text.Length == 0)
                    return;
                var fieldFrame = Find(f => f.Field != null || f.Option != null);
                if (fieldFrame?.Option != null)
                    fieldFrame.Option.Text += text;
                else if (fieldFrame?.Field != null && fieldFrame.Field.Type != "select")
                    fieldFrame.Field.Text += text;
                var link = Find(f => f.Link != null)?.Link;
                if (link != null)
                    link.Text += text;
                if (Silent())
                    return;
                var label = Find(f => f.Label != null)?.Label;
                if (label != null)
                {
                    label.Text.Append(text);
                    return;
                }
                Current().Text.Append(text);
            }

            while (pos < html.Length)
            {
                int lt = html.IndexOf('<', pos);
                if (lt < 0)
                {
                    AddText(html.Substring(pos));
                    break;
                }
                if (lt > pos)
                    AddText(html.Substring(pos, lt - pos));
                pos = lt;

                if (string.CompareOrdinal(html, pos, "<!--", 0, 4) == 0)
                {
                    int end = html.IndexOf("-->", pos + 4, StringComparison.Ordinal);
                    pos = end < 0 ? html.Length : end + 3;
                    continue;
                }
                if (pos + 1 < html.Length && (html[pos + 1] == '!' || html[pos + 1] == '?'))
                {
                    int end = html.IndexOf('>', pos);
                    pos = end < 0 ? html.Length : end + 1;
                    continue;
                }
                if (pos + 1 < html.Length && html[pos + 1] == '/')
                {
                    int end = html.IndexOf('>', pos);
                    if (end < 0) { pos = html.Length; break; }
                    var name = html.Substring(pos + 2, end - pos - 2).Trim().Split(' ')[0];
                    pos = end + 1;
                    int at = stack.FindLastIndex(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                    if (at >= 0)
                    {
                        stack.RemoveRange(at, stack.Count - at);
                    }
                    if (blockElements.Contains(name))
                        LineBreak();
                    continue;
                }
                if (pos + 1 >= html.Length || !char.IsLetter(html[pos + 1]))
                {
                    AddText("<");
                    pos++;
                    continue;
                }

                // a start tag
                int p = pos + 1;
                while (p < html.Length && !char.IsWhiteSpace(html[p]) && html[p] != '>' && html[p] != '/')
                    p++;
                string tag = html.Substring(pos + 1, p - pos - 1).ToLowerInvariant();
                var attrs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                bool selfClosed = false;
                while (p < html.Length && html[p] != '>')
                {
                    if (char.IsWhiteSpace(html[p])) { p++; continue; }
                    if (html[p] == '/') { selfClosed = true; p++; continue; }
                    int ns = p;
                    while (p < html.Length && !char.IsWhiteSpace(html[p]) && html[p] != '=' && html[p] != '>' && !(html[p] == '/' && p + 1 < html.Length && html[p + 1] == '>'))
                        p++;
                    string an = html.Substring(ns, p - ns);
                    string av = "";
                    while (p < html.Length && char.IsWhiteSpace(html[p])) p++;
                    if (p < html.Length && html[p] == '=')
                    {
                        p++;
                        while (p < html.Length && char.IsWhiteSpace(html[p])) p++;
                        if (p < html.Length && (html[p] == '"' || html[p] == '\''))
                        {
                            char q = html[p];
                            int close = html.IndexOf(q, p + 1);
                            if (close < 0) close = html.Length;
                            av = html.Substring(p + 1, close - p - 1);
                            p = Math.Min(close + 1, html.Length);
                        }
                        else
                        {
                            int vs = p;
                            while (p < html.Length && !char.IsWhiteSpace(html[p]) && html[p] != '>')
                                p++;
                            av = html.Substring(vs, p - vs);
                        }
                    }
                    if (an.Length > 0 && !attrs.ContainsKey(an))
                        attrs[an] = WebUtility.HtmlDecode(av);
                }
                pos = Math.Min(p + 1, html.Length);
                selfClosed = selfClosed && html[Math.Max(0, p - 1)] == '/';

                // raw text elements
                if (tag == "script" || tag == "style" || tag == "textarea" || tag == "title")
                {
                    int end = html.IndexOf("</" + tag, pos, StringComparison.OrdinalIgnoreCase);
                    if (end < 0) end = html.Length;
                    string raw = html.Substring(pos, end - pos);
                    int gt = end < html.Length ? html.IndexOf('>', end) : -1;
                    pos = gt < 0 ? html.Length : gt + 1;
                    if (tag == "script" && !attrs.ContainsKey("src"))
                        scripts.Add(raw);
                    else if (tag == "title" && Title.Length == 0)
                        Title = Collapse(WebUtility.HtmlDecode(raw));
                    else if (tag == "textarea")
                    {
                        var value = WebUtility.HtmlDecode(raw);
                        if (value.StartsWith("\r\n")) value = value.Substring(2);
                        else if (value.StartsWith("\n")) value = value.Substring(1);
                        AddField(NewField("textarea", attrs, value), attrs);
                    }
                    continue;
                }

                if (selfClosingSiblings.Contains(tag) && stack.Count > 0 && stack[stack.Count - 1].Name == tag)
                    stack.RemoveAt(stack.Count - 1);
                if (blockElements.Contains(tag))
                    LineBreak();

                var frame = new Frame { Name = tag, Silent = silentElements.Contains(tag) || attrs.ContainsKey("hidden") || IsDisplayNone(attrs) };
                switch (tag)
                {
                    // A form start tag inside an open form starts a second, nested form here. A
                    // browser's parser ignores such a tag, and the fields that follow it stay in
                    // the outer form.
                    case "form":
                        attrs.TryGetValue("action", out var action);
                        attrs.TryGetValue("method", out var method);
                        var form = new WebForm
                        {
                            Index = forms.Count,
                            Action = string.IsNullOrWhiteSpace(action) ? Url : new Uri(Url, action.Trim()),
                            Method = string.Equals(method, "post", StringComparison.OrdinalIgnoreCase) ? "POST" : "GET",
                        };
                        forms.Add(form);
                        frame.Form = form;
                        break;
                    case "input":
                        attrs.TryGetValue("type", out var type);
                        type = string.IsNullOrEmpty(type) ? "text" : type.ToLowerInvariant();
                        attrs.TryGetValue("value", out var inputValue);
                        var input = NewField(type, attrs, inputValue ?? (type == "checkbox" || type == "radio" ? "on" : type == "submit" || type == "image" ? null : ""));
                        input.Checked = attrs.ContainsKey("checked");
                        if (input.IsButton)
                            input.Text = inputValue ?? (type == "submit" ? "Submit" : "");
                        AddField(input, attrs);
                        break;
                    case "button":
                        if (CurrentForm() == null)
                            goto case "a";
                        attrs.TryGetValue("type", out var buttonType);
                        attrs.TryGetValue("value", out var buttonValue);
                        // A type other than submit, reset or button is kept as written here, so
                        // the button counts as neither a button nor a submit. A browser treats an
                        // unknown button type as submit.
                        var button = NewField(string.IsNullOrEmpty(buttonType) ? "submit" : buttonType.ToLowerInvariant(), attrs, buttonValue ?? "");
                        button.Text = "";
                        AddField(button, attrs);
                        frame.Field = button;
                        break;
                    case "select":
                        var select = NewField("select", attrs, null);
                        select.Multiple = attrs.ContainsKey("multiple");
                        AddField(select, attrs);
                        frame.Field = select;
                        break;
                    case "option":
                        var owner = Find(f => f.Field?.Type == "select")?.Field;
                        if (owner != null)
                        {
                            attrs.TryGetValue("value", out var optionValue);
                            frame.Option = new WebOption { Value = optionValue, Text = "", Selected = attrs.ContainsKey("selected") };
                            owner.Options.Add(frame.Option);
                        }
                        break;
                    case "a":
                        attrs.TryGetValue("onclick", out var onclick);
                        var clickCalls = FindScriptCalls(onclick);
                        Uri target = null;
                        // An href that starts with # or javascript: gives no link here unless the
                        // onclick makes calls. A browser would still follow it, moving to the
                        // fragment or running the script.
                        if ((tag == "a" && attrs.TryGetValue("href", out var href) && !string.IsNullOrWhiteSpace(href) && !href.StartsWith("#")
                            && !href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(Url, href.Trim(), out target)) || clickCalls.Count > 0)
                        {
                            frame.Link = new WebLink { Url = target, Text = "", Calls = clickCalls };
                            if (!Silent() && !attrs.ContainsKey("hidden") && !IsDisplayNone(attrs))
                                links.Add(frame.Link);
                        }
                        break;
                    case "label":
                        frame.Label = new Piece();
                        pieces.Add(frame.Label);
                        attrs.TryGetValue("for", out frame.LabelFor);
                        if (!string.IsNullOrEmpty(frame.LabelFor) && !labelsById.ContainsKey(frame.LabelFor))
                            labelsById[frame.LabelFor] = frame.Label;
                        break;
                }
                if (tag == "br" || tag == "hr")
                    LineBreak();
                if (!voidElements.Contains(tag) && !selfClosed)
                    stack.Add(frame);
            }

            foreach (var (field, id, enclosing) in fieldLabels)
            {
                Piece label = null;
                if (!string.IsNullOrEmpty(id) && labelsById.TryGetValue(id, out var byId))
                    label = byId;
                else if (enclosing != null && enclosing.Text.Length > 0)
                    label = enclosing;
                if (label != null && !field.IsButton && field.Type != "hidden")
                {
                    field.Label = Collapse(label.Text.ToString());
                    label.UsedAsLabel = true;
                }
            }
            foreach (var form in forms)
                foreach (var f in form.FieldList)
                    if (f.IsButton && string.IsNullOrEmpty(f.Label))
                        f.Label = Collapse(f.Text ?? "");
                    else if (string.IsNullOrEmpty(f.Label))
                        f.Label = f.Placeholder ?? f.Name ?? f.Type;
            foreach (var option in forms.SelectMany(f => f.FieldList).SelectMany(f => f.Options))
            {
                option.Text = Collapse(option.Text);
                option.Value = option.Value ?? option.Text;
            }
            foreach (var link in links)
                link.Text = Collapse(link.Text);

            var lines = new List<string>();
            var line = new StringBuilder();
            foreach (var piece in pieces)
            {
                if (piece.Break || piece.UsedAsLabel && piece.Text.Length > 0)
                {
                    lines.Add(line.ToString());
                    line.Clear();
                    continue;
                }
                line.Append(piece.Text);
            }
            lines.Add(line.ToString());
            Text = string.Join("\n", lines.Select(l => Collapse(l)).Where(l => l.Length > 0));

            foreach (var script in scripts)
                scriptCalls.AddRange(FindScriptCalls(script));
        }

        static WebField NewField(string type, Dictionary<string, string> attrs, string value)
        {
            attrs.TryGetValue("name", out var name);
            attrs.TryGetValue("placeholder", out var placeholder);
            return new WebField
            {
                Type = type,
                Name = name,
                Value = value,
                Placeholder = placeholder,
                Disabled = attrs.ContainsKey("disabled"),
                ReadOnly = attrs.ContainsKey("readonly"),
            };
        }

        static bool IsDisplayNone(Dictionary<string, string> attrs) =>
            attrs.TryGetValue("style", out var style) && Regex.IsMatch(style, @"display\s*:\s*none", RegexOptions.IgnoreCase);

        static string Collapse(string text) => Regex.Replace(text ?? "", @"\s+", " ").Trim();
    }

    public class WebForm
    {
        internal readonly List<WebField> FieldList = new List<WebField>();
        public int Index { get; internal set; }
        /// <summary>The absolute address the form is sent to.</summary>
        public Uri Action { get; internal set; }
        /// <summary>GET or POST.</summary>
        public string Method { get; internal set; }
        public IReadOnlyList<WebField> Fields => FieldList;
    }

    public class WebField
    {
        public WebForm Form { get; internal set; }
        public int Index { get; internal set; }
        public string Name { get; internal set; }
        /// <summary>An input's type (text, password, hidden, checkbox, radio, submit, …), or textarea, select, or a button's type.</summary>
        public string Type { get; internal set; }
        public string Value { get; set; }
        public bool Checked { get; set; }
        public bool Disabled { get; internal set; }
        public bool ReadOnly { get; internal set; }
        public bool Multiple { get; internal set; }
        public string Placeholder { get; internal set; }
        /// <summary>Its label's text, else its placeholder or name; a button's caption.</summary>
        public string Label { get; internal set; }
        internal string Text { get; set; }
        public List<WebOption> Options { get; } = new List<WebOption>();

        public bool IsButton => Type == "submit" || Type == "button" || Type == "reset" || Type == "image";
        public bool IsSubmit => Type == "submit" || Type == "image";
        public bool IsToggle => Type == "checkbox" || Type == "radio";

        /// <summary>Sets the value as typing (or choosing, or ticking) would.</summary>
        public void Set(string value)
        {
            if (Type == "checkbox")
                Checked = !(string.IsNullOrEmpty(value) || value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase) || value.Equals("off", StringComparison.OrdinalIgnoreCase));
            else if (Type == "radio")
            {
                foreach (var other in Form.Fields.Where(f => f.Type == "radio" && f.Name == Name))
                    other.Checked = false;
                Checked = true;
            }
            else if (Type == "select")
            {
                var option = Options.FirstOrDefault(o => o.Value == value) ?? Options.FirstOrDefault(o => string.Equals(o.Text, value, StringComparison.OrdinalIgnoreCase))
                    ?? (int.TryParse(value, out var n) && n >= 1 && n <= Options.Count ? Options[n - 1] : null);
                if (option == null)
                    throw new ArgumentException($"No option {value}.");
                if (!Multiple)
                    foreach (var o in Options)
                        o.Selected = false;
                option.Selected = Multiple ? !option.Selected : true;
            }
            else
                Value = value ?? "";
        }

        /// <summary>The shown value: a select's chosen option(s), a toggle's state, else the value.</summary>
        public string Display
        {
            get
            {
                if (Type == "select")
                {
                    var chosen = Options.Where(o => o.Selected).Select(o => o.Text).ToList();
                    if (chosen.Count == 0 && Options.Count > 0 && !Multiple)
                        chosen.Add(Options[0].Text);
                    return string.Join(", ", chosen);
                }
                if (IsToggle)
                    return Checked ? "[x]" : "[ ]";
                return Value ?? "";
            }
        }
    }

    public class WebOption
    {
        public string Value { get; set; }
        public string Text { get; set; }
        public bool Selected { get; set; }
    }

    public class WebLink
    {
        public string Text { get; internal set; }
        /// <summary>The address a click loads; null when a click only makes its calls.</summary>
        public Uri Url { get; internal set; }
        /// <summary>The NAME.METHOD('…') calls its onclick makes, before its address loads.</summary>
        public IReadOnlyList<ScriptCall> Calls { get; internal set; }
    }

    public class ScriptCall
    {
        public ScriptCall(string objectName, string method, string argument)
        {
            Object = objectName;
            Method = method;
            Argument = argument;
        }

        /// <summary>NAME: the object the call is made on.</summary>
        public string Object { get; }
        /// <summary>METHOD: the name the method is called by.</summary>
        public string Method { get; }
        /// <summary>The string argument's value.</summary>
        public string Argument { get; }

        public override string ToString() => $"{Object}.{Method}({Argument})";
    }
}
