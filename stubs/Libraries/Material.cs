// Stand-in for XF.Material.Forms.UI.Dialogs as FilePicker.xaml.cs calls it: MaterialDialog's alert
// is printed on the device stand-in's text screen; MaterialFilePickerDialog asks there for a path
// (empty answer = cancelled, passed on as null); Design gives the primary button colour, the
// app's "PrimaryColor" resource.
using System;
using System.Threading.Tasks;
using DeviceStandIn;
using Xamarin.Forms;

namespace XF.Material.Forms.UI.Dialogs
{
    public class MaterialDialog
    {
        public static MaterialDialog Instance { get; } = new MaterialDialog();

        public Task AlertAsync(string title, string message, string acceptButtonText, string acceptColor)
        {
            DeviceConsole.Print($"(alert) {title}\n{message}\n[{acceptButtonText}]");
            return Task.CompletedTask;
        }
    }

    public class MaterialFilePickerDialog
    {
        readonly string[] allowedExtensions;

        public MaterialFilePickerDialog(string[] allowedExtensions) => this.allowedExtensions = allowedExtensions;

        public void Show(Action<string> picked)
        {
            var path = DeviceConsole.Ask($"(pick a file) types: {string.Join(", ", allowedExtensions ?? new string[0])}. Path (empty = cancel):");
            picked(string.IsNullOrWhiteSpace(path) ? null : path.Trim());
        }
    }

    public static class Design
    {
        public static Color ColorButtonPrimaryBackground =>
            Application.Current?.Resources != null && Application.Current.Resources.TryGetValue("PrimaryColor", out var value) && value is Color color
                ? color
                : Color.Default;
    }
}
