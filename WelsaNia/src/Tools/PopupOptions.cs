using Xamarin.Forms;

namespace WelsaNia.Tools
{
    /// <summary>
    /// The colours of a popup; like the other options they default to the type default.
    /// </summary>
    public partial class PopupOptions
    {
        public Color BackgroundColor { get; set; }
        public Color BorderColor { get; set; }
        public Color OverlayColor { get; set; }
    }
}
