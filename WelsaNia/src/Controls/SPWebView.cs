/*
 * Web view that restricts navigation to a host whitelist and tracks the page address through
 * JavaScript. Navigating hands mailto: and tel: links to the system launcher. For other absolute
 * URLs whose host is not whitelisted, it cancels the load and asks the user whether to open the
 * link in the browser. The page address comes from running window.location.href through the
 * ExecuteJavaScriptText function. It is polled every 100 ms while SetCurrentUrl is on and the view
 * is visible, and read once whenever Source changes. DidReceiveScriptMessage forwards script
 * messages and handles resource clicks.
 */
using Newtonsoft.Json.Linq;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelsaNia.Controls
{
    public class SPWebView : WebView
    {
        /// <summary>
        /// Links starting with these prefixes are cancelled in the web view and opened by the
        /// system launcher.
        /// </summary>
        private readonly List<string> allowedNavigations = new List<string>() { "mailto:", "tel:" };
        /// <summary>
        /// Extra entries, as full URLs or bare host names, checked together with the default list.
        /// </summary>
        public readonly List<string> Whitelist = new List<string>();

        /// <summary>
        /// Default entries from the app constants; LoginUrl is added only when it is not empty.
        /// </summary>
        private List<string> defaultWhitelist
        {
            get
            {
                List<string> hostnames = new List<string>();
                foreach (var url in Constants.Current.WhitelistUrls)
                {
                    hostnames.Add(url);
                }
                hostnames.Add(Constants.Current.BaseUrl);
                if (!string.IsNullOrEmpty(Constants.Current.LoginUrl))
                {
                    hostnames.Add(Constants.Current.LoginUrl);
                }
                hostnames.Add(Constants.DemoUrl);

                return hostnames;
            }
        }

        /// <summary>
        /// Reduces each absolute URL to its host name and keeps every other entry as written. It is
        /// rebuilt on each access, so changes to Whitelist apply from the next navigation.
        /// </summary>
        private List<string> whitelistHosts
        {
            get
            {
                List<string> hostnames = new List<string>();
                foreach (var url in Whitelist.Concat(defaultWhitelist))
                {
                    if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                    {
                        hostnames.Add(new Uri(url).Host);
                    }
                    else
                    {
                        hostnames.Add(url);
                    }
                }
                return hostnames;
            }
        }

        private string currentUrl;
        public string CurrentUrl
        {
            get => currentUrl;
            // PropertyChanged fires on every set, UrlChanged only when the value differs, with the
            // new address first and the old one second.
            set
            {
                var oldUrl = currentUrl;
                currentUrl = value;
                OnPropertyChanged(nameof(CurrentUrl));

                if (oldUrl != currentUrl)
                {
                    UrlChanged?.Invoke(currentUrl, oldUrl);
                }
            }
        }

        /// <summary>
        /// OneWayToSource pushes the function set here to the bound source, so whoever supplies it
        /// also lets a view model run scripts; while unset, EvaluateJavascript returns null.
        /// </summary>
        private static BindableProperty ExecuteJavaScriptTextProperty = BindableProperty.Create("ExecuteJavaScriptText", typeof(Func<string, Task<string>>), typeof(SPWebView), null, BindingMode.OneWayToSource);
        public Func<string, Task<string>> ExecuteJavaScriptText
        {
            get
            {
                return (Func<string, Task<string>>)GetValue(ExecuteJavaScriptTextProperty);
            }

            set
            {
                SetValue(ExecuteJavaScriptTextProperty, value);
            }
        }

        private bool setCurrentUrl;
        public bool SetCurrentUrl
        {
            get
            {
                return setCurrentUrl;
            }

            // Turning it on starts polling only if the view is visible, turning it off stops it;
            // later visibility changes are handled in SPWebView_PropertyChanged.
            set
            {
                setCurrentUrl = value;
                if (setCurrentUrl)
                {
                    if (IsVisible)
                    {
                        timer.Start();
                    }
                }
                else
                {
                    timer.Stop();
                }
            }
        }

        private Timer timer;

        public SPWebView()
        {
            // Every 100 ms reads the page address into CurrentUrl; any exception from the read is
            // swallowed.
            timer = new Timer(TimeSpan.FromSeconds(0.100), async () =>
            {
                try
                {
                    CurrentUrl = await EvaluateJavascript("window.location.href;");
                }
                catch { }
            });

            this.Navigating += SPWebView_Navigating;
            this.PropertyChanged += SPWebView_PropertyChanged;
        }

        /// <summary>
        /// Stops polling if it was still enabled when the view is finalized.
        /// </summary>
        ~SPWebView()
        {
            if (SetCurrentUrl)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Only well-formed absolute URLs are inspected; relative or malformed ones, and absolute
        /// ones with an empty host, load unchanged.
        /// </summary>
        private async void SPWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                var uri = new Uri(e.Url);

                // mailto: and tel: links are cancelled in the web view and opened by the system
                // instead.
                if (allowedNavigations.Any(x => e.Url.StartsWith(x)))
                {
                    e.Cancel = true;
                    await Launcher.OpenAsync(e.Url);
                }
                else if (!string.IsNullOrEmpty(uri.Host) && !whitelistHosts.Contains(uri.Host))
                {
                    // For a host not on the whitelist, the load is cancelled. Localized texts,
                    // with German fallbacks when a lookup returns null, build a yes/no prompt
                    // whose text may place the URL through {0}. Only Yes opens the URL in the
                    // browser.
                    e.Cancel = true;
                    var title = StringLocator.Current.LocalT("Webview.External.Titel") ?? "Externer Aufruf";

                    var text = StringLocator.Current.LocalT("Webview.External.Text") ?? "Möchten Sie den externen Aufruf im Browser öffnen?";
                    var yes = StringLocator.Current.LocalT("Webview.External.Ja") ?? "Ja";
                    var no = StringLocator.Current.LocalT("Webview.External.Nein") ?? "Nein";

                    Popup.ShowAlert(
                        title,
                        string.Format(text, e.Url),
                        new ActionPopupItem(yes, async () => await Launcher.OpenAsync(e.Url), true),
                        new ActionPopupItem(no, null, true)
                    );
                }
            }
        }

        private async void SPWebView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Polling follows visibility only while SetCurrentUrl is on.
            if (e.PropertyName == "IsVisible")
            {
                if (SetCurrentUrl && IsVisible)
                {
                    timer.Start();
                }
                else if (SetCurrentUrl)
                {
                    timer.Stop();
                }
            }

            // A new Source triggers one immediate read of the address, with exceptions swallowed.
            if (e.PropertyName == "Source")
            {
                try
                {
                    CurrentUrl = await EvaluateJavascript("window.location.href;");
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns the script result from the supplied function, or null when none is set.
        /// </summary>
        public async Task<string> EvaluateJavascript(string javaScript)
        {
            if (ExecuteJavaScriptText != null)
            {
                var result = await ExecuteJavaScriptText(javaScript);
                return result;
            }

            return null;
        }

        public delegate void ReceiveScriptMessage_EventHandler(string message);
        public event ReceiveScriptMessage_EventHandler ReceiveScriptMessage;
        /// <summary>
        /// Raises ReceiveScriptMessage on the main thread with the raw text, then parses the text
        /// as a JSON object. Text that is not a JSON object makes JObject.Parse throw after the
        /// event has already been queued. Only onResourceClicked is handled: its resourceId and
        /// language go to SPiResources.LoadResource on the main thread. Any other action is
        /// ignored.
        /// </summary>
        public void DidReceiveScriptMessage(string result)
        {
            Device.BeginInvokeOnMainThread(() => ReceiveScriptMessage?.Invoke(result));

            var obj = JObject.Parse(result);

            if (obj.ContainsKey("action"))
            {
                var action = obj["action"].ToString();

                switch (action)
                {
                    case "onResourceClicked":
                        var resourceId = obj["resourceId"].ToObject<int>();
                        var language = obj["language"].ToString();

                        Device.BeginInvokeOnMainThread(() => SPiResources.LoadResource(resourceId, language));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Refreshes CurrentUrl from the page, raising its change notifications, and returns it;
        /// the result is null when no script function is set.
        /// </summary>
        public async Task<string> GetCurrentUrl()
        {
            CurrentUrl = await EvaluateJavascript("window.location.href;");
            return CurrentUrl;
        }

        public delegate void UrlChanged_EventHandler(string url, string oldUrl);
        public event UrlChanged_EventHandler UrlChanged;
    }
}
