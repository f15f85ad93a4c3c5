/*
 * Builds a template that shows each error item as a small bulleted label in the themed error
 * colour, and declares the signature for file-removal callbacks.
 */
using WelsaNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class FilePicker : StackLayout, IEditorControl
    {
        public delegate void RemoveFileHandler(FilePicker filePicker, NorbeRio.DataFieldFile file);

        private static DataTemplate CreateErrorItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                // Path "." binds the item itself, so an item "Too large" shows as "• Too large".
                label.SetBinding(SPMLabel.TextProperty, new Binding(".", stringFormat: "• {0}"));
                // A dynamic resource lets the colour follow later resource changes.
                label.SetDynamicResource(Label.TextColorProperty, "ErrorColor");
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                return label;
            });
        }
    }
}
