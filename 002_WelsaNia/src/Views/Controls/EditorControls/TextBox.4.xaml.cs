using WelsaNia.Controls;
using WelsaNia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Binding = Xamarin.Forms.Binding;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class TextBox : StackLayout, IEditorControl 
    {
        static readonly DataTemplate _errorItemTemplate = new DataTemplate(() =>
        {
            var label = new SPMLabel();
            // Path "." binds each message object itself, so StringFormat prefixes it with a
            // bullet; for example "Required" displays as "• Required".
            label.SetBinding(SPMLabel.TextProperty, new Binding { StringFormat = "• {0}", Path = "." });
            // A dynamic resource lets a later change to "ErrorColor" recolour messages already on
            // screen.
            label.SetDynamicResource(Label.TextColorProperty, "ErrorColor");
            label.FontSize = Device.GetNamedSize(NamedSize.Micro, label);
            return label;
        });
    }

}
