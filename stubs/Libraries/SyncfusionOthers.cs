// Stand-ins for the smaller Syncfusion pieces the app names from C#: SfImageEditor (a view that
// keeps its image), SfCheckBox, the range slider's DragThumbEventArgs, and the
// Syncfusion.Data.Extensions namespace that BusinessCasePage imports.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public class SfImageEditor : View
    {
        public ImageSource Source { get; set; }
        public PanningMode PanningMode { get; set; }
        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
    }

    public enum PanningMode { Reset }

    public class ToolbarSettings
    {
        public bool IsVisible { get; set; } = true;
    }
}

namespace Syncfusion.XForms.Buttons
{
    public class SfCheckBox : View
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfCheckBox), 0d);

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}

namespace Syncfusion.SfRangeSlider.XForms
{
    public class DragThumbEventArgs : EventArgs
    {
    }
}

namespace Syncfusion.Data.Extensions
{
    /// <summary>Only the namespace is imported by the app (BusinessCasePage); nothing of it is called.</summary>
    public static class DataExtensionsStandIn
    {
    }
}
