// Stand-in for Xamarin.Essentials.Clipboard: keeps the copied text and shows it on the device
// stand-in's text screen.
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        public static string Text { get; private set; }

        public static Task SetTextAsync(string text)
        {
            Text = text;
            DeviceConsole.Print($"(copied) {text}");
            return Task.CompletedTask;
        }
    }
}
