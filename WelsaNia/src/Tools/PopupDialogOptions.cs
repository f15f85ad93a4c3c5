using Xamarin.Forms;

namespace WelsaNia.Tools
{
    /// <summary>
    /// The colours Popup.ShowAlert hands to its DialogPopup; unset ones keep the type default,
    /// as DialogPopup's own properties do.
    /// </summary>
    public class PopupDialogOptions
    {
        public Color HeaderBackgroundColor { get; set; }
        public Color HeaderTextColor { get; set; }
        public Color ContentBackgroundColor { get; set; }
        public Color ContentTextColor { get; set; }
    }
}
