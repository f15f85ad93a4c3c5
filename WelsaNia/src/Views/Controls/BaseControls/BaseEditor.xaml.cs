/*
 * Editor subclass whose text and placeholder colors track theme resources.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.BaseControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseEditor : Editor
    {
        public BaseEditor()
        {
            InitializeComponent();

            // SetDynamicResource is used instead of a fixed color, so replacing the resource later
            // recolors existing editors.
            this.SetDynamicResource(TextColorProperty, "TextColorDark");
            this.SetDynamicResource(PlaceholderColorProperty, "PlaceholderColor");
        }
    }
}
