// Stand-in for Android.Webkit.CookieManager, IValueCallback and JavascriptInterfaceAttribute
// (Mono.Android): the phone's one cookie store for web views. Its cookies live in one
// CookieContainer, which the web view stand-in's page loads send and fill.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public class CookieManager : Java.Lang.Object
    {
        readonly object gate = new object();
        readonly HashSet<Uri> seen = new HashSet<Uri>();
        CookieContainer container = new CookieContainer();

        CookieManager()
        {
        }

        public static CookieManager Instance { get; } = new CookieManager();

        /// <summary>The store's cookies, for the web view's page loads.</summary>
        internal CookieContainer Container
        {
            get
            {
                lock (gate)
                {
                    return container;
                }
            }
        }

        /// <summary>Notes an address a page was loaded from, so its cookies can be found again.</summary>
        internal void Seen(Uri uri)
        {
            lock (gate)
            {
                seen.Add(new Uri(uri.GetLeftPart(UriPartial.Path)));
            }
        }

        public void SetCookie(string url, string value)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return;
            }

            lock (gate)
            {
                seen.Add(new Uri(uri.GetLeftPart(UriPartial.Path)));
                container.SetCookies(uri, value);
            }
        }

        /// <summary>The "name=value; …" cookies sent to the url, or null when there are none.</summary>
        public string GetCookie(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return null;
            }

            lock (gate)
            {
                var header = container.GetCookieHeader(uri);
                return string.IsNullOrEmpty(header) ? null : header;
            }
        }

        public void RemoveSessionCookies(IValueCallback callback)
        {
            bool removed;
            lock (gate)
            {
                var kept = AllCookies().Where(c => c.Expires != DateTime.MinValue && !c.Expired).ToList();
                removed = container.Count != kept.Count;
                container = new CookieContainer();
                foreach (var cookie in kept)
                {
                    container.Add(cookie);
                }
            }

            // In this stub the callback gets a Java string, "true" or "false", and is called at
            // once on the calling thread; Android passes a Java Boolean instead, on the caller's
            // looper thread.
            callback?.OnReceiveValue(new Java.Lang.String(removed ? "true" : "false"));
        }

        public void RemoveAllCookies(IValueCallback callback)
        {
            bool removed;
            lock (gate)
            {
                removed = container.Count > 0;
                container = new CookieContainer();
            }

            callback?.OnReceiveValue(new Java.Lang.String(removed ? "true" : "false"));
        }

        /// <summary>
        /// This stub does nothing here; on Android, Flush writes the cookies held in memory to
        /// persistent storage.
        /// </summary>
        public void Flush()
        {
        }

        IEnumerable<Cookie> AllCookies()
        {
            var unique = new Dictionary<string, Cookie>();
            foreach (var uri in seen)
            {
                foreach (Cookie cookie in container.GetCookies(uri))
                {
                    unique[cookie.Domain + "|" + cookie.Path + "|" + cookie.Name] = cookie;
                }
            }

            return unique.Values;
        }
    }
}
