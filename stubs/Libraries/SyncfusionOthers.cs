// Stand-ins for the smaller Syncfusion pieces the app names from C#: SfImageEditor (a view that
// keeps its image), SfCheckBox and its ToggleButton base (views that keep their checked state and
// colours), SfRangeSlider (a view that keeps its value and settings) with its DragThumbEventArgs,
// and the Syncfusion.Data.Extensions namespace that BusinessCasePage imports.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public class SfImageEditor : View
    {
        /// <summary>
        /// The image is only kept: nothing is loaded, shown or edited, and there is no toolbar to
        /// show, unlike Syncfusion's editor, which displays the source and offers editing tools.
        /// </summary>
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
    public class ToggleButton : View
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(ToggleButton), false, BindingMode.TwoWay);

        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(ToggleButton), Color.Default);

        public static readonly BindableProperty UncheckedColorProperty =
            BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(ToggleButton), Color.Default);

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Color CheckedColor
        {
            get => (Color)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        public Color UncheckedColor
        {
            get => (Color)GetValue(UncheckedColorProperty);
            set => SetValue(UncheckedColorProperty, value);
        }
    }

    public class SfCheckBox : ToggleButton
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
    /// <summary>A slider view that keeps its value and settings. It draws no thumb, so the person
    /// cannot drag it and DragStarted/DragCompleted are never raised.</summary>
    public class SfRangeSlider : View
    {
        public static readonly BindableProperty ThumbSizeProperty =
            BindableProperty.Create(nameof(ThumbSize), typeof(double), typeof(SfRangeSlider), 0d);

        public static readonly BindableProperty KnobColorProperty =
            BindableProperty.Create(nameof(KnobColor), typeof(Color), typeof(SfRangeSlider), Color.Default);

        public static readonly BindableProperty ThumbBorderColorProperty =
            BindableProperty.Create(nameof(ThumbBorderColor), typeof(Color), typeof(SfRangeSlider), Color.Default);

        public static readonly BindableProperty TrackColorProperty =
            BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(SfRangeSlider), Color.Default);

        public static readonly BindableProperty TrackSelectionColorProperty =
            BindableProperty.Create(nameof(TrackSelectionColor), typeof(Color), typeof(SfRangeSlider), Color.Default);

        public static readonly BindableProperty ShowValueLabelProperty =
            BindableProperty.Create(nameof(ShowValueLabel), typeof(bool), typeof(SfRangeSlider), true);

        public static readonly BindableProperty ShowRangeProperty =
            BindableProperty.Create(nameof(ShowRange), typeof(bool), typeof(SfRangeSlider), false);

        public static readonly BindableProperty ShowCustomLabelProperty =
            BindableProperty.Create(nameof(ShowCustomLabel), typeof(bool), typeof(SfRangeSlider), false);

        public static readonly BindableProperty SnapsToProperty =
            BindableProperty.Create(nameof(SnapsTo), typeof(SnapsTo), typeof(SfRangeSlider), SnapsTo.None);

        public static readonly BindableProperty ToolTipPlacementProperty =
            BindableProperty.Create(nameof(ToolTipPlacement), typeof(ToolTipPlacement), typeof(SfRangeSlider), ToolTipPlacement.None);

        public static readonly BindableProperty TickPlacementProperty =
            BindableProperty.Create(nameof(TickPlacement), typeof(TickPlacement), typeof(SfRangeSlider), TickPlacement.None);

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(Orientation), typeof(SfRangeSlider), Orientation.Horizontal);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRangeSlider), 0d, BindingMode.TwoWay);

        public static readonly BindableProperty StepFrequencyProperty =
            BindableProperty.Create(nameof(StepFrequency), typeof(double), typeof(SfRangeSlider), 1d);

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfRangeSlider), 0d);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfRangeSlider), 100d);

        public static readonly BindableProperty RangeStartProperty =
            BindableProperty.Create(nameof(RangeStart), typeof(double), typeof(SfRangeSlider), 0d);

        public static readonly BindableProperty RangeEndProperty =
            BindableProperty.Create(nameof(RangeEnd), typeof(double), typeof(SfRangeSlider), 100d);

        public double ThumbSize
        {
            get => (double)GetValue(ThumbSizeProperty);
            set => SetValue(ThumbSizeProperty, value);
        }

        public Color KnobColor
        {
            get => (Color)GetValue(KnobColorProperty);
            set => SetValue(KnobColorProperty, value);
        }

        public Color ThumbBorderColor
        {
            get => (Color)GetValue(ThumbBorderColorProperty);
            set => SetValue(ThumbBorderColorProperty, value);
        }

        public Color TrackColor
        {
            get => (Color)GetValue(TrackColorProperty);
            set => SetValue(TrackColorProperty, value);
        }

        public Color TrackSelectionColor
        {
            get => (Color)GetValue(TrackSelectionColorProperty);
            set => SetValue(TrackSelectionColorProperty, value);
        }

        public bool ShowValueLabel
        {
            get => (bool)GetValue(ShowValueLabelProperty);
            set => SetValue(ShowValueLabelProperty, value);
        }

        public bool ShowRange
        {
            get => (bool)GetValue(ShowRangeProperty);
            set => SetValue(ShowRangeProperty, value);
        }

        public bool ShowCustomLabel
        {
            get => (bool)GetValue(ShowCustomLabelProperty);
            set => SetValue(ShowCustomLabelProperty, value);
        }

        public SnapsTo SnapsTo
        {
            get => (SnapsTo)GetValue(SnapsToProperty);
            set => SetValue(SnapsToProperty, value);
        }

        public ToolTipPlacement ToolTipPlacement
        {
            get => (ToolTipPlacement)GetValue(ToolTipPlacementProperty);
            set => SetValue(ToolTipPlacementProperty, value);
        }

        public TickPlacement TickPlacement
        {
            get => (TickPlacement)GetValue(TickPlacementProperty);
            set => SetValue(TickPlacementProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double StepFrequency
        {
            get => (double)GetValue(StepFrequencyProperty);
            set => SetValue(StepFrequencyProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double RangeStart
        {
            get => (double)GetValue(RangeStartProperty);
            set => SetValue(RangeStartProperty, value);
        }

        public double RangeEnd
        {
            get => (double)GetValue(RangeEndProperty);
            set => SetValue(RangeEndProperty, value);
        }

        public event EventHandler<DragThumbEventArgs> DragStarted;
        public event EventHandler<DragThumbEventArgs> DragCompleted;
    }

    public class DragThumbEventArgs : EventArgs
    {
    }

    public enum SnapsTo { None }

    public enum ToolTipPlacement { None, TopLeft }

    public enum TickPlacement { None }

    public enum Orientation { Horizontal }
}

namespace Syncfusion.Data.Extensions
{
    /// <summary>Only the namespace is imported by the app (BusinessCasePage); nothing of it is called.</summary>
    public static class DataExtensionsStandIn
    {
    }
}
