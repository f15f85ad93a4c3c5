// Stand-in for Syncfusion.SfChart.XForms (SfChart, its series, axes, legend, colour model and
// tooltip behaviour). It draws nothing: each object keeps what is set on it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : View
    {
        /// <summary>
        /// Series starts as null in this stub, so calling Series.Add on a new chart throws a
        /// NullReferenceException until a ChartSeriesCollection is assigned; Syncfusion's SfChart
        /// starts with an empty collection that series can be added to.
        /// </summary>
        public static readonly BindableProperty SeriesProperty =
            BindableProperty.Create(nameof(Series), typeof(ChartSeriesCollection), typeof(SfChart), null);

        public ChartSeriesCollection Series
        {
            get => (ChartSeriesCollection)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public Thickness ChartPadding { get; set; }
        public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();
        public ChartLegend Legend { get; set; }
        public ChartColorModel ColorModel { get; set; }
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
    }

    public abstract class ChartBehavior
    {
    }

    public class ChartTooltipBehavior : ChartBehavior
    {
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public string FontFamily { get; set; }

        /// <summary>
        /// Nothing in this stub ever calls this method, so an override never runs here;
        /// Syncfusion's chart calls it when the chart is touched.
        /// </summary>
        protected virtual void OnTouchDown(float pointX, float pointY)
        {
        }
    }

    public class ChartLegend
    {
        public double IconWidth { get; set; }
        public double IconHeight { get; set; }
        public LegendPlacement DockPosition { get; set; }
        public bool ToggleSeriesVisibility { get; set; }
        public ChartLegendLabelStyle LabelStyle { get; set; }
    }

    public enum LegendPlacement { Top, Bottom, Left, Right }

    public class ChartLegendLabelStyle
    {
        public Color TextColor { get; set; }
        public string FontFamily { get; set; }
    }

    public class ChartColorModel
    {
        public ChartColorPalette Palette { get; set; }
        public ChartColorCollection CustomBrushes { get; set; } = new ChartColorCollection();
    }

    public enum ChartColorPalette { Custom }

    public class ChartColorCollection : List<Color>
    {
    }

    public class ChartAxis
    {
        public ChartLineStyle AxisLineStyle { get; set; } = new ChartLineStyle();
        public ChartAxisTickStyle MajorTickStyle { get; set; } = new ChartAxisTickStyle();
        public ChartAxisLabelStyle LabelStyle { get; set; } = new ChartAxisLabelStyle();
    }

    public class CategoryAxis : ChartAxis
    {
        public LabelPlacement LabelPlacement { get; set; }
    }

    public class NumericalAxis : ChartAxis
    {
    }

    public enum LabelPlacement { BetweenTicks }

    public class ChartLineStyle
    {
        public double StrokeWidth { get; set; }
    }

    public class ChartAxisTickStyle
    {
        public double TickSize { get; set; }
    }

    public class ChartAxisLabelStyle
    {
        public string FontFamily { get; set; }
        public string LabelFormat { get; set; }
        public double FontSize { get; set; }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(ChartSeries), null);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(ChartSeries), null);

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool EnableAnimation { get; set; }
        public bool EnableTooltip { get; set; }
        public DataTemplate TooltipTemplate { get; set; }
        public ChartDataMarker DataMarker { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public ChartLegendIcon LegendIcon { get; set; }
    }

    public enum ChartLegendIcon { SeriesType }

    public abstract class XyDataSeries : ChartSeries
    {
    }

    public class LineSeries : XyDataSeries
    {
    }

    public class SplineSeries : XyDataSeries
    {
    }

    public class StepLineSeries : XyDataSeries
    {
    }

    public class ColumnSeries : XyDataSeries
    {
    }

    public class StackingColumnSeries : XyDataSeries
    {
    }

    public class DoughnutSeries : ChartSeries
    {
        public CircularSeriesDataMarkerPosition DataMarkerPosition { get; set; }
        public ChartColorModel ColorModel { get; set; }
    }

    public enum CircularSeriesDataMarkerPosition { OutsideExtended }

    public class ChartDataMarker
    {
        public bool UseSeriesPalette { get; set; }
        public bool ShowMarker { get; set; }
        public bool ShowLabel { get; set; }
        public double MarkerBorderWidth { get; set; }
        public Color MarkerBorderColor { get; set; }
        public Color MarkerColor { get; set; }
        public DataMarkerLabelStyle LabelStyle { get; set; }
        public DataTemplate LabelTemplate { get; set; }
    }

    public class DataMarkerLabelStyle
    {
        public DataMarkerLabelPosition LabelPosition { get; set; }
    }

    public enum DataMarkerLabelPosition { Auto }
}
