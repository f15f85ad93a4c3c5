/*
 * Web view renderer for SPWebView that connects the Forms control to the native Android WebView.
 * On attach it clears the app-wide cookie store, syncs cookies again whenever the Cookies property
 * changes, and supplies an async ExecuteJavaScriptText delegate. It also installs a client that
 * can proceed past certificate errors and exposes a jsBridge object to page scripts. Script
 * results come back through JavascriptCallback, and page-to-app messages go through
 * JSBridge.invokeAction into SPWebView.DidReceiveScriptMessage. Plain Forms WebViews get only the
 * base renderer's behaviour.
 */
using Android.Content;
using Android.Webkit;
using WelsaNia.Controls;
using System;
using System.ComponentModel;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid.Renderer
{
    public class CustomSPWebViewRenderer : WebViewRenderer
    {
        public CustomSPWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null)
            {
                var formsWebView = e.NewElement;
                var webView = formsWebView as SPWebView;
                if (webView != null)
                {
                    // CookieManager.Instance is process-wide, so this also drops cookies set by
                    // any other web view in the app.
                    CookieManager.Instance.RemoveSessionCookies(null);
                    CookieManager.Instance.RemoveAllCookies(null);
                    // Each Cookies change wipes the store, then writes back only the cookies that
                    // match the page's current URL, via AndroidCookieManager.
                    webView.PropertyChanged += async (object sender, PropertyChangedEventArgs ev) =>
                    {
                        if (ev.PropertyName == "Cookies")
                        {
                            CookieManager.Instance.RemoveSessionCookies(null);
                            CookieManager.Instance.RemoveAllCookies(null);
                            // The current page URL is used to filter cookies by host and path. new
                            // Uri throws if that string is not an absolute URI.
                            string currentUrl = await webView.GetCurrentUrl();

                            Uri currentUri = new Uri(currentUrl);

                            if (webView.Cookies != null && webView.Cookies.Count > 0)
                            {
                                foreach (Cookie cook in webView.Cookies.GetCookies(currentUri))
                                {
                                    // Each cookie is written for the page host and, inside
                                    // SetCookieAsync, also for the configured base URL.
                                    await Services.AndroidCookieManager.Current.SetCookieAsync(cook.Name, cook.Value, currentUri.Host);
                                }
                            }
                        }
                    };

                    // Turns Android's callback-based EvaluateJavascript into an awaitable string.
                    // The script starts on the main thread, and a ManualResetEvent is waited on
                    // until the callback or an error signals it.
                    webView.ExecuteJavaScriptText = async (js) =>
                    {
                        System.Threading.ManualResetEvent reset = new System.Threading.ManualResetEvent(false);
                        string response = string.Empty;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // If the native view is already gone, the event is released at once,
                            // so the caller receives an empty string instead of waiting.
                            if (Control == null)
                            {
                                reset.Set();
                                return;
                            }
                            try
                            {
                                Control?.EvaluateJavascript(js, new JavascriptCallback(r =>
                                {
                                    response = r;
                                    reset.Set();
                                }));
                            }
                            catch
                            {
                                reset.Set();
                            }
                        });

                        // The blocking wait runs on a pool thread, which keeps the main thread
                        // free to deliver the JavaScript callback that releases it.
                        await System.Threading.Tasks.Task.Run(() => reset.WaitOne());

                        //Fix for android
                        if (response.StartsWith('"') && response.EndsWith('"'))
                        {
                            // EvaluateJavascript returns a JSON value, so a string result arrives
                            // wrapped in quotes. For example, "abc" with its quotes becomes abc.
                            // Escape sequences inside are left as they are.
                            response = response.Substring(1, response.Length - 2);
                        }

                        return response;
                    };

                    // The client keeps the base Forms navigation handling and adds the certificate
                    // policy defined below.
                    Control.SetWebViewClient(new CustomWebViewClient(this));

                    // Page scripts reach the app by calling jsBridge.invokeAction(data).
                    Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");

                    if (!string.IsNullOrEmpty(WelsaNia.Resources.Constants.Current.CustomUserAgent))
                    {
                        Control.Settings.UserAgentString = WelsaNia.Resources.Constants.Current.CustomUserAgent;
                    }


                    // With multiple windows unsupported, links that target a new window load in
                    // this same view.
                    Control.Settings.SetSupportMultipleWindows(false);
                }
            }
        }
    }

    /// <summary>
    /// WebView client that keeps the Forms client behaviour and overrides only the handling of TLS
    /// certificate errors.
    /// </summary>
    internal class CustomWebViewClient : FormsWebViewClient
    {
        private readonly CustomSPWebViewRenderer customWebViewRenderer;
        public CustomWebViewClient(WebViewRenderer renderer) : base(renderer)
        {
            if (renderer is CustomSPWebViewRenderer)
            {
                customWebViewRenderer = renderer as CustomSPWebViewRenderer;
            }
        }

        /// <summary>
        /// When Constants.Current.AllowInvalidCertificate is true, the load proceeds despite the
        /// certificate error. Otherwise the base client's handling applies.
        /// </summary>
        public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            if (WelsaNia.Resources.Constants.Current.AllowInvalidCertificate)
            {
                if (WelsaNia.Resources.Constants.Current.AllowInvalidCertificate)
                {
                    handler.Proceed();
                }
                else
                {
                    base.OnReceivedSslError(view, handler, error);
                }
            }
            else
            {
                base.OnReceivedSslError(view, handler, error);
            }
        }
    }

    /// <summary>
    /// Adapts Android's IValueCallback to a .NET Action, so EvaluateJavascript results can be
    /// handed to a lambda.
    /// </summary>
    internal class JavascriptCallback : Java.Lang.Object, IValueCallback
    {
        private System.Action<string> _callback;
        public JavascriptCallback(System.Action<string> callback)
        {
            _callback = callback;
        }
        /// <summary>
        /// Convert.ToString gives the Java object's string form, and a null value becomes an empty
        /// string.
        /// </summary>
        public void OnReceiveValue(Java.Lang.Object value)
        {
            _callback?.Invoke(System.Convert.ToString(value));
        }
    }

    /// <summary>
    /// Object exposed to page JavaScript. It holds only a weak reference to the renderer, so the
    /// Java side of the bridge does not keep the renderer alive.
    /// </summary>
    public class JSBridge : Java.Lang.Object
    {
        readonly WeakReference<CustomSPWebViewRenderer> hybridWebViewRenderer;

        public JSBridge(CustomSPWebViewRenderer hybridRenderer)
        {
            hybridWebViewRenderer = new WeakReference<CustomSPWebViewRenderer>(hybridRenderer);
        }

        /// <summary>
        /// JavascriptInterface makes the method callable from page scripts, and Export fixes its
        /// Java name as invokeAction. Such calls arrive on a WebView background thread, not the UI
        /// thread.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Java.Interop.Export("invokeAction")]
        public void InvokeAction(string data)
        {
            CustomSPWebViewRenderer hybridRenderer;

            // If the renderer has already been collected, the message is dropped without notice.
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                ((SPWebView)hybridRenderer.Element).DidReceiveScriptMessage(data);
            }
        }
    }
}
