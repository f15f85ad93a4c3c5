/*
 * Hands an authenticator URL to another app and otherwise falls back to a dialog. Open2FA launches
 * the URL through IAppLauncher. On iOS, or when launching throws, the dialog path copies the
 * secret parsed from the URL to the clipboard and shows an alert whose action button opens a store
 * page.
 */
using System;
using WelsaNia.Locales;
using WelsaNia.Services;
using WelsaNia.Tools;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelsaNia.Tools
{
    public static class TwoFAHelper
    {
        public static void Open2FA(string url)
        {
            // iOS requires the app to present additional dialogs to the user
            // as it's not possible to directly navigate to the authenticator app
            if (Device.RuntimePlatform == "iOS")
            {
                OpenAuthenticatorAppDialog(url);
                return;
            }

            try
            {
                var appLauncher = DependencyService.Get<IAppLauncher>();
                // If no IAppLauncher is registered, nothing happens and no dialog appears. A
                // malformed url makes the Uri constructor throw, which reaches the catch.
                appLauncher?.Launch(new Uri(url));
            }
            catch
            {
                OpenAuthenticatorAppDialog(url);
            }
        }

        /// <summary>
        /// Open2FA does not await this method, and the alert appears only after the clipboard write
        /// completes.
        /// </summary>
        private static async void OpenAuthenticatorAppDialog(string otpAuthUrl)
        {
            // make the secret available in clipboard
            await Clipboard.SetTextAsync(GetSecretFromUrl(otpAuthUrl));

            var strTitle = StringLocator.Current.T("Andere.Mobile.AuthenticatorApp.Titel");
            var strMessage = StringLocator.Current.T("Andere.Mobile.AuthenticatorApp.Text");
            var strCancel = StringLocator.Current.T("Andere.Button.Ok");
            var strFunction = StringLocator.Current.T("Andere.Mobile.AuthenticatorApp.Button");

            Popup.ShowAlert(strTitle, strMessage, new ActionPopupItem(strFunction, () =>
            {
                var appLauncher = DependencyService.Get<IAppLauncher>();

                appLauncher?.Launch(Device.RuntimePlatform == "iOS"
                    ? "https://apps.apple.com/ch/"
                    : "https://play.google.com/store/apps/");
            }), new ActionPopupItem(strCancel));
        }

        private static string GetSecretFromUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return null;
            }

            if (uri.PathAndQuery.ToLower().Contains("secret="))
            {
                // Query begins with '?', which is cut off before splitting on '&'. If "secret="
                // occurred only in the path, Query is empty, nothing matches and null is returned.
                var queryParameters = uri.Query.Substring(uri.Query.IndexOf('?') + 1).Split('&');
                foreach (var queryParameter in queryParameters)
                {
                    if (queryParameter.ToLower().StartsWith("secret="))
                    {
                        // Returns everything after the first '=' of the first parameter named
                        // secret, in any letter case. For example, "?issuer=x&secret=value" gives
                        // "value".
                        return queryParameter.Substring(queryParameter.ToLower().IndexOf("=", StringComparison.Ordinal) + 1);
                    }
                }
            }

            return null;
        }
    }
}
