/*
 * Builds a DataTemplate that shows each bound item as a small bulleted label, colored through the
 * "ErrorColor" resource.
 */
using FFImageLoading.Forms;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using NorbeRio;
using WelsaNia.AppUtilities;
using WelsaNia.Controls;
using WelsaNia.Helpers;
using WelsaNia.Model;
using WelsaNia.Resources;
using WelsaNia.Services;
using WelsaNia.Models;
using WelsaNia.ViewModels;
using WelsaNia.ViewModels.Outfit;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Pickers;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComboBox : StackLayout,IEditorControl
    {
        private DataTemplate CreateErrorItemTemplate()
        {
            // The factory lambda runs once for each item, so every item gets its own label instead
            // of sharing one.
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                // The path "." binds to the item itself, so an item "Required" displays as "•
                // Required".
                label.SetBinding(SPMLabel.TextProperty, new Binding(".", stringFormat: "• {0}"));
                // A dynamic resource keeps the color following later changes to "ErrorColor" after
                // the label exists.
                label.SetDynamicResource(Label.TextColorProperty, "ErrorColor");
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, label);
                return label;
            });
        }
    }
}
