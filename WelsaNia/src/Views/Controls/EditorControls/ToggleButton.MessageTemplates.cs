/*
 * Part of ToggleButton that builds item templates for its bulleted warning and error message
 * lists; the two templates differ only in their color resource.
 */
using WelsaNia.Controls;
using WelsaNia.Services;
using WelsaNia.Views.Controls.BaseControls;
using SPModel.BindableModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToggleButton : StackLayout, IEditorControl
    {
        // Item templates for the bulleted warning and error message lists
        private readonly DataTemplate warningMessageTemplate = CreateMessageTemplate("WarningColor");
        private readonly DataTemplate errorMessageTemplate = CreateMessageTemplate("ErrorColor");

        private static DataTemplate CreateMessageTemplate(string colorResourceKey)
        {
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                // Binds to the item itself, so a message "Low" renders as "• Low".
                label.SetBinding(SPMLabel.TextProperty, new Binding(".", stringFormat: "• {0}"));
                label.SetDynamicResource(Label.TextColorProperty, colorResourceKey);
                // The factory runs once for each item, so each new label computes its own micro
                // font size.
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, label);
                return label;
            });
        }
    }
}
