/*
 * Shows toasts through Acr.UserDialogs, either at the bottom with a colour chosen by a
 * ToastNotificationType and the light text colour from Constants.Current, or with a caller-chosen
 * position and colours.
 */
using Acr.UserDialogs;
using WelsaNia.Resources;
using System;
using Xamarin.Forms;

namespace WelsaNia.Tools
{
    public class ToastNotification
    {
        /// <summary>
        /// duration is in seconds; the default of 3 gives a three-second toast.
        /// </summary>
        public static void ShowToast(string message, ToastNotificationType type, double duration = 3) {
            ToastConfig config = new ToastConfig(message);
            config.SetPosition(ToastPosition.Bottom);
            config.SetDuration(TimeSpan.FromSeconds(duration));
            config.SetBackgroundColor(GetToastColor(type));
            config.SetMessageTextColor(Color.FromHex(Constants.Current.TextColorLight));

            UserDialogs.Instance.Toast(config);
        }

        /// <summary>
        /// Lets the caller choose position and both colours instead of deriving them from a type.
        /// </summary>
        public static void ShowToast(string message, ToastPosition position, Color color, Color textColor, double duration = 3) {
            ToastConfig config = new ToastConfig(message);
            config.SetPosition(position);
            config.SetDuration(TimeSpan.FromSeconds(duration));
            config.SetBackgroundColor(color);
            config.SetMessageTextColor(textColor);

            UserDialogs.Instance.Toast(config);
        }

        /// <summary>
        /// Success, Warning and Error get their own colours; any other value falls back to
        /// InfoColor.
        /// </summary>
        private static Color GetToastColor(ToastNotificationType type) {
            switch (type) {
                case ToastNotificationType.Success:
                    return Color.FromHex(Constants.Current.SuccessColor);
                case ToastNotificationType.Warning:
                    return Color.FromHex(Constants.Current.WarningColor);
                case ToastNotificationType.Error:
                    return Color.FromHex(Constants.Current.ErrorColor);
                default:
                    return Color.FromHex(Constants.Current.InfoColor);
            }
        }
    }
}
