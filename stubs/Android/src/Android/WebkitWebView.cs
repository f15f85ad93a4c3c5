// Stand-in for Android.Webkit.WebView, WebViewClient, WebSettings, SslErrorHandler,
// IWebResourceRequest and WebResourceError (Mono.Android): a web view that draws nothing. It
// fetches each page over HTTP with the phone's cookies (CookieManager) and its user agent, reads it
// with the device stand-in's WebPage (text, forms, links, script calls), tells its client when a
// page starts and finishes (asking it first whether to load a GET navigation), and where the page
// calls NAME.METHOD('…') on an object added with AddJavascriptInterface, calls that object's
// method exported as METHOD (before the page finishes loading, as inline scripts run; a link's
// onclick calls when it is clicked). No script runs: EvaluateJavascript answers only what the page model
// knows (the page's address and title), else null. The text screen shows and drives it through
// IWebPageHost. Loads run off the caller's thread; the client hears of them on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using DeviceStandIn;

namespace Android.Webkit
{
    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }

        string Method { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public class SslErrorHandler : Java.Lang.Object
    {
        internal SslErrorHandler()
        {
        }

        internal bool Proceeded { get; private set; }

        public void Proceed() => Proceeded = true;

        public void Cancel() => Proceeded = false;
    }

    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings()
        {
        }

        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 13; Device stand-in) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/120.0 Mobile Safari/537.36";

        public bool JavaScriptEnabled { get; set; }

        public bool SupportMultipleWindows { get; private set; }

        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }

        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            handler.Cancel();
        }
    }

    public class WebView : ViewGroup, IWebPageHost
    {
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        readonly List<string> history = new List<string>();
        int historyIndex = -1;
        int navigation;
        WebViewClient client = new WebViewClient();

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The address of the page shown (or being loaded).</summary>
        public string Url { get; private set; }

        public string Title => Page?.Title;

        /// <summary>The page shown; null while nothing is loaded.</summary>
        public WebPage Page { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client ?? new WebViewClient();

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName)
        {
            lock (interfaces)
            {
                interfaces[interfaceName] = obj;
            }
        }

        public void RemoveJavascriptInterface(string name)
        {
            lock (interfaces)
            {
                interfaces.Remove(name);
            }
        }

        public void LoadUrl(string url) => Go(new HttpRequestMessage(HttpMethod.Get, Absolute(url)), true, HistoryStep.New);

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            int id = Interlocked.Increment(ref navigation);
            var url = string.IsNullOrEmpty(baseUrl) ? "about:blank" : baseUrl;
            _ = Task.Run(async () =>
            {
                await OnUi(() => client.OnPageStarted(this, url, null));
                var page = new WebPage(new Uri(string.IsNullOrEmpty(baseUrl) ? "about:blank" : baseUrl), data);
                await Show(id, page, url, HistoryStep.New);
            });
        }

        public bool CanGoBack() => historyIndex > 0;

        public bool CanGoForward() => historyIndex < history.Count - 1;

        public void GoBack()
        {
            if (CanGoBack())
            {
                Go(new HttpRequestMessage(HttpMethod.Get, history[historyIndex - 1]), false, HistoryStep.Back);
            }
        }

        public void GoForward()
        {
            if (CanGoForward())
            {
                Go(new HttpRequestMessage(HttpMethod.Get, history[historyIndex + 1]), false, HistoryStep.Forward);
            }
        }

        public void Reload()
        {
            if (Url != null)
            {
                Go(new HttpRequestMessage(HttpMethod.Get, Url), false, HistoryStep.Stay);
            }
        }

        public void StopLoading() => Interlocked.Increment(ref navigation);

        /// <summary>Answers what the page model knows; anything else evaluates to null.</summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            var expression = (script ?? "").Trim().TrimEnd(';').Trim();
            string result = null;
            switch (expression)
            {
                case "window.location.href":
                case "document.location.href":
                case "location.href":
                case "document.URL":
                    result = Url == null ? null : JsonString(Url);
                    break;
                case "document.title":
                    result = Page == null ? null : JsonString(Page.Title);
                    break;
            }

            resultCallback?.OnReceiveValue(result == null ? null : new Java.Lang.String(result));
        }

        void IWebPageHost.Submit(int formIndex)
        {
            var page = Page ?? throw new InvalidOperationException("No page is shown.");
            var request = page.BuildSubmit(formIndex);
            // A POST is not offered to the client, as on a phone.
            Go(request, request.Method == HttpMethod.Get, HistoryStep.New);
        }

        Task IWebPageHost.Open(WebLink link)
        {
            // As in a browser, a click's handler runs first (its calls on the JavaScript interfaces), then the link is followed.
            var calls = Task.Run(() =>
            {
                foreach (var call in link.Calls)
                {
                    CallInterface(call);
                }
            });
            if (link.Url != null)
            {
                Go(new HttpRequestMessage(HttpMethod.Get, link.Url), true, HistoryStep.New);
            }

            return calls;
        }

        enum HistoryStep
        {
            New,
            Back,
            Forward,
            Stay,
        }

        Uri Absolute(string url)
        {
            // ("/path" counts as absolute on Unix, as a file path; here it is relative to the page.)
            if (!url.StartsWith("/") && Uri.TryCreate(url, UriKind.Absolute, out var absolute))
            {
                return absolute;
            }

            if (Page != null && Uri.TryCreate(Page.Url, url, out var relative))
            {
                return relative;
            }

            throw new ArgumentException("Not an address: " + url, nameof(url));
        }

        void Go(HttpRequestMessage request, bool askClient, HistoryStep step)
        {
            int id = Interlocked.Increment(ref navigation);
            _ = Task.Run(() => Navigate(id, request, askClient, step));
        }

        async Task Navigate(int id, HttpRequestMessage request, bool askClient, HistoryStep step)
        {
            var url = request.RequestUri.ToString();
            if (askClient)
            {
                bool overridden = await OnUi(() => client.ShouldOverrideUrlLoading(this, new ResourceRequest(url, request.Method.Method)));
                if (overridden || id != navigation)
                {
                    return;
                }
            }

            Url = url;
            await OnUi(() => client.OnPageStarted(this, url, null));

            WebPage page;
            try
            {
                page = await Fetch(request);
            }
            catch (Exception e)
            {
                if (id != navigation)
                {
                    return;
                }

                // The web view's own error page, as a phone shows it.
                var error = (e as HttpRequestException)?.InnerException?.Message ?? e.Message;
                await OnUi(() => client.OnReceivedError(this, new ResourceRequest(url, request.Method.Method), new WebResourceError(error)));
                page = new WebPage(request.RequestUri, "<html><head><title>Webpage not available</title></head><body><h1>Webpage not available</h1><p>The webpage at "
                    + System.Net.WebUtility.HtmlEncode(url) + " could not be loaded because:</p><p>" + System.Net.WebUtility.HtmlEncode(error) + "</p></body></html>");
                await Show(id, page, url, step);
                return;
            }

            await Show(id, page, page.Url.ToString(), step);
        }

        /// <summary>
        /// Shows a fetched page. As in a browser, the page's inline scripts run (here: its calls on
        /// the JavaScript interfaces) before the page has finished loading. The page becomes the
        /// shown one (Page) only once that work is handed to the UI thread, so that whoever waits
        /// for a new page finds the UI thread busy with what the page set off.
        /// </summary>
        async Task Show(int id, WebPage page, string url, HistoryStep step)
        {
            if (id != navigation)
            {
                return;
            }

            Url = url;
            switch (step)
            {
                case HistoryStep.New:
                    history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
                    history.Add(url);
                    historyIndex = history.Count - 1;
                    break;
                case HistoryStep.Back:
                    historyIndex--;
                    break;
                case HistoryStep.Forward:
                    historyIndex++;
                    break;
            }

            foreach (var call in page.ScriptCalls)
            {
                if (id != navigation)
                {
                    return;
                }

                CallInterface(call);
            }

            var finished = OnUi(() => client.OnPageFinished(this, url));
            Page = page;
            await finished;
        }

        async Task<WebPage> Fetch(HttpRequestMessage request)
        {
            var cookies = CookieManager.Instance;
            var handler = new HttpClientHandler
            {
                CookieContainer = cookies.Container,
                UseCookies = true,
                AllowAutoRedirect = true,
                ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                {
                    if (errors == System.Net.Security.SslPolicyErrors.None)
                    {
                        return true;
                    }

                    var sslHandler = new SslErrorHandler();
                    client.OnReceivedSslError(this, sslHandler, new Android.Net.Http.SslError(message.RequestUri.ToString(), errors.ToString()));
                    return sslHandler.Proceeded;
                },
            };

            using (var http = new HttpClient(handler))
            {
                http.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
                cookies.Seen(request.RequestUri);
                using (var response = await http.SendAsync(request).ConfigureAwait(false))
                {
                    var html = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var page = new WebPage(request.RequestUri, html, response);
                    cookies.Seen(page.Url);
                    return page;
                }
            }
        }

        /// <summary>Calls the method the page calls, on a background thread as a phone's JavaScript bridge does.</summary>
        void CallInterface(ScriptCall call)
        {
            Java.Lang.Object target;
            lock (interfaces)
            {
                interfaces.TryGetValue(call.Object, out target);
            }

            if (target == null)
            {
                return;
            }

            var method = target.GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null
                    && m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == call.Method
                    && m.GetParameters().Length == 1
                    && m.GetParameters()[0].ParameterType == typeof(string));
            if (method == null)
            {
                return;
            }

            try
            {
                method.Invoke(target, new object[] { call.Argument });
            }
            catch (TargetInvocationException e)
            {
                // A page's call that throws is reported in the page's console, not to the user.
                System.Diagnostics.Debug.WriteLine($"{call}: {e.InnerException}");
            }
        }

        static Task<T> OnUi<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        static Task OnUi(Action action) => OnUi(() =>
        {
            action();
            return true;
        });

        static string JsonString(string value)
        {
            var sb = new StringBuilder("\"");
            foreach (var c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }

                        break;
                }
            }

            return sb.Append('"').ToString();
        }

        sealed class ResourceRequest : IWebResourceRequest
        {
            public ResourceRequest(string url, string method)
            {
                Url = Android.Net.Uri.Parse(url);
                Method = method;
            }

            public Android.Net.Uri Url { get; }

            public string Method { get; }
        }
    }
}
