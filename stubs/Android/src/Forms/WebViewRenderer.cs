// Stand-in for Xamarin.Forms.Platform.Android.WebViewRenderer and FormsWebViewClient
// (Xamarin.Forms.Platform.Android): the renderer makes the native web view, loads the element's
// Source into it (and again when Source changes), carries out the element's Eval, EvaluateJavaScript,
// GoBack, GoForward and Reload requests, and sends the element's cookies with a URL it loads. Its
// client raises the element's Navigating (which can cancel a load) and Navigated, and keeps
// CanGoBack and CanGoForward up to date.
using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    using AWebView = global::Android.Webkit.WebView;

    public class WebViewRenderer : ViewRenderer<WebView, AWebView>, IWebViewDelegate
    {
        WebNavigationEvent nextEvent = WebNavigationEvent.NewPage;

        public WebViewRenderer(Context context) : base(context)
        {
        }

        IWebViewController ElementController => Element;

        /// <summary>What the next finished page is to the element: a new page, back, forward or a reload.</summary>
        internal WebNavigationEvent TakeNavigationEvent()
        {
            var navigationEvent = nextEvent;
            nextEvent = WebNavigationEvent.NewPage;
            return navigationEvent;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.OldElement != null)
            {
                IWebViewController old = e.OldElement;
                old.EvalRequested -= OnEvalRequested;
                old.EvaluateJavaScriptRequested -= OnEvaluateJavaScriptRequested;
                old.GoBackRequested -= OnGoBackRequested;
                old.GoForwardRequested -= OnGoForwardRequested;
                old.ReloadRequested -= OnReloadRequested;
            }

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var webView = new AWebView(Context);
                    // Only JavaScript is switched on here, while the platform's renderer also
                    // enables DOM storage.
                    webView.Settings.JavaScriptEnabled = true;
                    // No WebChromeClient is set here, unlike the platform's renderer, which sets
                    // one next to the WebViewClient.
                    webView.SetWebViewClient(new FormsWebViewClient(this));
                    SetNativeControl(webView);
                }

                IWebViewController controller = e.NewElement;
                controller.EvalRequested += OnEvalRequested;
                controller.EvaluateJavaScriptRequested += OnEvaluateJavaScriptRequested;
                controller.GoBackRequested += OnGoBackRequested;
                controller.GoForwardRequested += OnGoForwardRequested;
                controller.ReloadRequested += OnReloadRequested;

                Load();
            }

            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
            {
                Load();
            }
        }

        void Load() => Element?.Source?.Load(this);

        public void LoadHtml(string html, string baseUrl)
        {
            Control.LoadDataWithBaseURL(baseUrl, html, "text/html", "UTF-8", null);
        }

        public void LoadUrl(string url)
        {
            var cookies = Element?.Cookies;
            if (cookies != null && Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                foreach (Cookie cookie in cookies.GetCookies(uri))
                {
                    CookieManager.Instance.SetCookie(url, cookie.ToString());
                }
            }

            Control.LoadUrl(url);
        }

        internal void UpdateCanGoBackForward()
        {
            if (Element == null || Control == null)
            {
                return;
            }

            ElementController.CanGoBack = Control.CanGoBack();
            ElementController.CanGoForward = Control.CanGoForward();
        }

        void OnEvalRequested(object sender, EvalRequested e) => Control?.EvaluateJavascript(e.Script, null);

        Task<string> OnEvaluateJavaScriptRequested(string script)
        {
            var result = new TaskCompletionSource<string>();
            Control.EvaluateJavascript(script, new ValueCallback(value => result.TrySetResult(value?.ToString())));
            return result.Task;
        }

        void OnGoBackRequested(object sender, EventArgs e)
        {
            if (Control.CanGoBack())
            {
                nextEvent = WebNavigationEvent.Back;
                Control.GoBack();
            }

            UpdateCanGoBackForward();
        }

        void OnGoForwardRequested(object sender, EventArgs e)
        {
            if (Control.CanGoForward())
            {
                nextEvent = WebNavigationEvent.Forward;
                Control.GoForward();
            }

            UpdateCanGoBackForward();
        }

        void OnReloadRequested(object sender, EventArgs e)
        {
            nextEvent = WebNavigationEvent.Refresh;
            Control.Reload();
        }

        sealed class ValueCallback : Java.Lang.Object, IValueCallback
        {
            readonly Action<Java.Lang.Object> callback;

            public ValueCallback(Action<Java.Lang.Object> callback)
            {
                this.callback = callback;
            }

            public void OnReceiveValue(Java.Lang.Object value) => callback(value);
        }
    }

    public class FormsWebViewClient : WebViewClient
    {
        readonly WebViewRenderer renderer;
        bool failed;

        public FormsWebViewClient(WebViewRenderer renderer)
        {
            this.renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
        }

        public override bool ShouldOverrideUrlLoading(AWebView view, IWebResourceRequest request)
        {
            var element = renderer.Element;
            if (element == null)
            {
                return false;
            }

            var url = request.Url.ToString();
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)element).SendNavigating(args);
            return args.Cancel;
        }

        public override void OnPageStarted(AWebView view, string url, Bitmap favicon)
        {
            failed = false;
            base.OnPageStarted(view, url, favicon);
        }

        public override void OnReceivedError(AWebView view, IWebResourceRequest request, WebResourceError error)
        {
            failed = true;
            base.OnReceivedError(view, request, error);
        }

        public override void OnPageFinished(AWebView view, string url)
        {
            base.OnPageFinished(view, url);
            var element = renderer.Element;
            if (element == null)
            {
                return;
            }

            renderer.UpdateCanGoBackForward();
            var result = failed ? WebNavigationResult.Failure : WebNavigationResult.Success;
            var args = new WebNavigatedEventArgs(renderer.TakeNavigationEvent(), new UrlWebViewSource { Url = url }, url, result);
            ((IWebViewController)element).SendNavigated(args);
        }
    }
}
