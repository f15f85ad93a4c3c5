// Stand-in for Acr.UserDialogs: the loading indicator and toasts are printed on the device
// stand-in's text screen, and a prompt is asked there (an empty answer cancels).
using System;
using System.Threading.Tasks;
using DeviceStandIn;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public void ShowLoading(string title = null, MaskType? maskType = null)
            => DeviceConsole.Print($"(loading) {title}");

        public void HideLoading()
            => DeviceConsole.Print("(loading ends)");

        public void Toast(ToastConfig config)
            => DeviceConsole.Print($"(toast) {config.Message}");

        /// <summary>
        /// An empty answer counts as a cancel here, while Acr.UserDialogs reports Ok with an empty
        /// text when its OK button is pressed. The config's Text, OkText, InputType and
        /// AutoCorrectionConfig are ignored.
        /// </summary>
        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            var question = $"(prompt) {config.Title}";
            if (!string.IsNullOrEmpty(config.Message))
                question += $"\n{config.Message}";
            question += $"\n{config.Placeholder ?? "Text"} (empty = {config.CancelText ?? "cancel"}):";
            var answer = DeviceConsole.Ask(question);
            var ok = !string.IsNullOrEmpty(answer);
            return Task.FromResult(new PromptResult(ok, ok ? answer : null));
        }
    }

    public enum MaskType { None, Clear, Black }

    public enum ToastPosition { Top, Bottom }

    public class ToastConfig
    {
        public ToastConfig(string message) => Message = message;

        public string Message { get; }
        public ToastPosition Position { get; private set; }
        public TimeSpan Duration { get; private set; }
        public Color BackgroundColor { get; private set; }
        public Color MessageTextColor { get; private set; }

        public ToastConfig SetPosition(ToastPosition position) { Position = position; return this; }
        public ToastConfig SetDuration(TimeSpan duration) { Duration = duration; return this; }
        public ToastConfig SetBackgroundColor(Color color) { BackgroundColor = color; return this; }
        public ToastConfig SetMessageTextColor(Color color) { MessageTextColor = color; return this; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        public string Placeholder { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public InputType InputType { get; set; }
        public AutoCorrectionConfig AutoCorrectionConfig { get; set; }
    }

    public enum InputType { Default }

    public enum AutoCorrectionConfig { Yes }

    public class PromptResult
    {
        public PromptResult(bool ok, string value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }
        public string Value { get; }
    }
}
