/*
 * Wraps the fingerprint plugin for biometric sign-in. Availability comes from the plugin's
 * reported authentication type, which is split into fingerprint and face, and a user preference
 * stored under "BiometricAllowed" that defaults to true can gate it. Authenticate first checks
 * availability, then shows the system prompt with localized texts. It turns denied or unavailable
 * results into toasts and answers true only on success.
 */
namespace WelsaNia.Tools
{
    using WelsaNia.Locales;
    using Plugin.Fingerprint;
    using Plugin.Fingerprint.Abstractions;
    using System.Threading.Tasks;

    public static class BiometricAuthenticator
    {
        public static async Task<bool> Authenticate()
        {
            // Without fingerprint or face support no prompt is shown.
            if (!await IsAvailable())
            {
                return false;
            }

            var authTitle = StringLocator.Current.T("Andere.Mobile.Fingerabdruck.Titel");
            var authReason = StringLocator.Current.T("Andere.Mobile.Fingerabdruck.Grund");

            // Missing translations fall back to "-" so the prompt never gets an empty title or
            // reason.
            if (string.IsNullOrEmpty(authTitle))
            {
                authTitle = "-";
            }
            if (string.IsNullOrEmpty(authReason))
            {
                authReason = "-";
            }

            // Setting AllowAlternativeAuthentication to false keeps the prompt to biometrics only,
            // with no device passcode fallback.
            var result = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration(authTitle, authReason)
            {
                AllowAlternativeAuthentication = false,
                CancelTitle = StringLocator.Current.T("Andere.Mobile.Fingerabdruck.Abbrechen", "-")
            });
            // Any status other than the three listed, such as a cancellation or a failed match,
            // returns false without a toast.
            switch (result.Status)
            {
                case FingerprintAuthenticationResultStatus.Succeeded:
                    return true;
                case FingerprintAuthenticationResultStatus.Denied:
                    ToastNotification.ShowToast(StringLocator.Current.T("Andere.Mobile.Fingerabdruck.Denied"), ToastNotificationType.Info, 3);
                    return false;
                case FingerprintAuthenticationResultStatus.NotAvailable:
                    ToastNotification.ShowToast(StringLocator.Current.T("Andere.Mobile.Fingerabdruck.NotAvailable"), ToastNotificationType.Error, 3);
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Result of GetAvailableKey; All stands for both fingerprint and face being reported.
        /// </summary>
        public enum AvailableKeys
        {
            None = 0,
            All = 1,
            Fingerprint = 2,
            FaceId = 3
        }

        /// <summary>
        /// Passing false skips the stored preference and reports only what the device offers; with
        /// the preference switched off, the result is None.
        /// </summary>
        public static async Task<AvailableKeys> GetAvailableKey(bool checkBiometricAllowed = true)
        {
            if (!checkBiometricAllowed || await SecureStorage.GetAsync<bool>("BiometricAllowed", true))
            {
                var fp = await IsFingerprintConfigured();
                var face = await IsFaceIdConfigured();

                // Checked before the single types so that both being reported maps to All.
                if (fp && face)
                {
                    return AvailableKeys.All;
                }
                else if (fp)
                {
                    return AvailableKeys.Fingerprint;
                }
                else if (face)
                {
                    return AvailableKeys.FaceId;
                }
            }
            return AvailableKeys.None;
        }

        public static async Task<bool> IsAvailable()
        {
            // The face check runs only when the fingerprint check returns false.
            return await IsFingerprintConfigured() || await IsFaceIdConfigured();
        }

        /// <summary>
        /// Unlike IsAvailable, this also honours the stored preference, which counts as allowed
        /// when it was never set.
        /// </summary>
        public static async Task<bool> IsConfigured()
        {
            if (await SecureStorage.GetAsync<bool>("BiometricAllowed", true))
            {
                return await IsAvailable();
            }
            return false;
        }

        /// <summary>
        /// True only when the plugin reports biometrics as usable and the reported type is face;
        /// the type is fetched before the availability call.
        /// </summary>
        public static async Task<bool> IsFaceIdConfigured()
        {
            var type = await CrossFingerprint.Current.GetAuthenticationTypeAsync();

            return await CrossFingerprint.Current.IsAvailableAsync()
                && type == AuthenticationType.Face;
        }


        public static async Task<bool> IsFingerprintConfigured()
        {
            var type = await CrossFingerprint.Current.GetAuthenticationTypeAsync();

            return await CrossFingerprint.Current.IsAvailableAsync()
                && type == AuthenticationType.Fingerprint;
        }
    }
}
