/*
 * Wraps a Syncfusion SfChart in a ContentView and builds its series from a bindable NorbeRio.Chart
 * model. Setting Chart first runs InitializeChart, but only when no view exists yet or the chart
 * type changed. InitializeChart creates the SfChart with its palette, axes, legend and height for
 * that type. LoadSeries then clears ChartSeries and adds one Syncfusion series per model series.
 * The SfChart's Series property is bound to ChartSeries, so filling that collection and raising
 * its change is what puts series on screen. LoadSeries reads chartView.ColorModel, so
 * InitializeChart must have run before it, and it pads each model series with empty points so
 * every series shares the same X categories.
 */
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace WelsaNia.Controls
{
    /// <summary>
    /// Hosts one SfChart as its Content; Content stays empty until a non-null Chart is assigned.
    /// </summary>
    public class ChartControl : ContentView
    {
        /// <summary>
        /// Backs ChartSeries, the collection LoadSeries fills and InitializeChart binds the
        /// SfChart's Series property to.
        /// </summary>
        public readonly BindableProperty ChartSeriesProperty = BindableProperty.Create("ChartSeries", typeof(ChartSeriesCollection), typeof(ChartControl), new ChartSeriesCollection(), defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// The SfChart currently shown, or null while Chart is null; LoadSeries reads its
        /// ColorModel brushes to colour markers and tooltips.
        /// </summary>
        SfChart chartView;

        /// <summary>
        /// Every assignment of Chart, including one back to null, goes through
        /// ChartPropertyChanged, which decides whether to rebuild the view before reloading series.
        /// </summary>
        public static readonly BindableProperty ChartProperty =
            BindableProperty.Create("Chart", typeof(NorbeRio.Chart), typeof(ChartControl), null, propertyChanged: ChartPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        private static void ChartPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ChartControl ctrl = (ChartControl)bindable;

            NorbeRio.Chart oldChart = (NorbeRio.Chart)oldValue;
            NorbeRio.Chart newChart = (NorbeRio.Chart)newValue;

            // Rebuilds only when there is no view or the type differs. Switching Bar to Line
            // rebuilds; assigning a new Bar chart over a Bar chart keeps the view and only reloads
            // series. Setting null after a chart compares a type with null, so InitializeChart
            // runs and clears the view.
            if (ctrl.chartView == null || oldChart?.Type != newChart?.Type)
                ctrl.InitializeChart();

            // Must follow InitializeChart, because LoadSeries indexes
            // chartView.ColorModel.CustomBrushes, which InitializeChart sets up.
            ctrl.LoadSeries();
        }

        public NorbeRio.Chart Chart
        {
            get { return (NorbeRio.Chart)GetValue(ChartProperty); }
            set { SetValue(ChartProperty, value); }
        }

        public ChartSeriesCollection ChartSeries
        {
            get { return (ChartSeriesCollection)GetValue(ChartSeriesProperty); }
            set { SetValue(ChartSeriesProperty, value); }
        }


        public static readonly BindableProperty ChartLegendProperty =
            BindableProperty.Create("ChartLegend", typeof(NorbeRio.Chart.ChartLegend), typeof(ChartControl), NorbeRio.Chart.ChartLegend.None, propertyChanged: ChartLegendPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Only reloads series; legend placement is read in InitializeChart, so a new ChartLegend
        /// value shapes the legend at the next rebuild.
        /// </summary>
        private static void ChartLegendPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ChartControl ctrl = (ChartControl)bindable;

            ctrl.LoadSeries();
        }

        public NorbeRio.Chart.ChartLegend ChartLegend
        {
            get { return (NorbeRio.Chart.ChartLegend)GetValue(ChartLegendProperty); }
            set { SetValue(ChartLegendProperty, value); }
        }

        /// <summary>
        /// Defaults to Medium; like ChartLegend, its value is used for height only when
        /// InitializeChart runs.
        /// </summary>
        public static readonly BindableProperty ChartSizeProperty =
            BindableProperty.Create("ChartSize", typeof(NorbeRio.Chart.ChartSize), typeof(ChartControl), NorbeRio.Chart.ChartSize.Medium, propertyChanged: ChartSizePropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Reloads series only; the height derived from ChartSize is applied in InitializeChart.
        /// </summary>
        private static void ChartSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ChartControl ctrl = (ChartControl)bindable;

            ctrl.LoadSeries();
        }

        public NorbeRio.Chart.ChartSize ChartSize
        {
            get { return (NorbeRio.Chart.ChartSize)GetValue(ChartSizeProperty); }
            set { SetValue(ChartSizeProperty, value); }
        }

        public ChartControl()
        {
            // Removes the ContentView's own padding so the chart can use the full area it is
            // given.
            Padding = new Thickness(0);
        }

        /// <summary>
        /// Builds a fresh SfChart for the current Chart, or clears the view when Chart is null. It
        /// sets the palette, the legend and the height, and for axis types it also sets the axes.
        /// It then binds the new chart's Series to ChartSeries. Series themselves are added later
        /// by LoadSeries.
        /// </summary>
        void InitializeChart()
        {
            // Detaches any previous chart first, so a null Chart leaves the control empty.
            this.Content = null;

            if (Chart != null)
            {
                // Starts with zero padding and a transparent background; the axis chart types
                // later raise the top padding to 30.
                chartView = new SfChart()
                {
                    ChartPadding = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                };

                // Tooltip colours and font come from the app's current theme constants, so a view
                // built before a theme switch keeps the colours of that time.
                var tooltipBehavior = new ChartTooltipBehavior()
                {
                    BackgroundColor = Color.FromHex(WelsaNia.Resources.Constants.Current.DarkColor),
                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight),
                    FontFamily = Fonts.Font.GetFontFamily(),
                };

                chartView.ChartBehaviors.Add(tooltipBehavior);

                // Phones always dock the legend at the bottom; on other idioms ChartLegend picks
                // the dock, and None or any unlisted value keeps Bottom.
                LegendPlacement legendPlacement = LegendPlacement.Bottom;
                if (Device.Idiom != TargetIdiom.Phone)
                {
                    switch (ChartLegend)
                    {
                        case NorbeRio.Chart.ChartLegend.Left:
                            legendPlacement = LegendPlacement.Left;
                            break;
                        case NorbeRio.Chart.ChartLegend.Right:
                            legendPlacement = LegendPlacement.Right;
                            break;
                        case NorbeRio.Chart.ChartLegend.Bottom:
                            legendPlacement = LegendPlacement.Top;
                            break;
                        default:
                            break;
                    }
                }

                // Height depends on size and type, with doughnuts shorter. For example Medium
                // gives 140 for a doughnut and 220 for the others, and Large gives 170 and 250. A
                // ChartSize outside the three cases leaves 0.
                double heightRequest = 0;
                switch (ChartSize)
                {
                    case NorbeRio.Chart.ChartSize.Default:
                        heightRequest = (Chart.Type == NorbeRio.Chart.ChartType.Doughnut) ? 110 : 190;
                        break;
                    case NorbeRio.Chart.ChartSize.Medium:
                        heightRequest = (Chart.Type == NorbeRio.Chart.ChartType.Doughnut) ? 140 : 220;
                        break;
                    case NorbeRio.Chart.ChartSize.Large:
                        heightRequest = (Chart.Type == NorbeRio.Chart.ChartType.Doughnut) ? 170 : 250;
                        break;
                    default:
                        break;
                }

                switch (Chart.Type)
                {
                    // Doughnut charts get no axes; per-point colours come from the palette set
                    // here and from the series' own ColorModel in LoadSeries.
                    case NorbeRio.Chart.ChartType.Doughnut:

                        // Sets the same height on the SfChart and on this control, so the host
                        // layout reserves exactly the chart's height.
                        chartView.HeightRequest = this.HeightRequest = heightRequest;

                        // The legend is created only when ChartLegend is not None; otherwise
                        // chartView.Legend is left at the SfChart default.
                        if (ChartLegend != NorbeRio.Chart.ChartLegend.None)
                        {
                            chartView.Legend = new ChartLegend()
                            {
                                IconWidth = 10,
                                IconHeight = 10,
                                DockPosition = legendPlacement,
                                ToggleSeriesVisibility = true,
                                LabelStyle = new ChartLegendLabelStyle()
                                {
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorDark),
                                    FontFamily = Fonts.Font.GetFontFamily()
                                }
                            };
                        }

                        // The palette is a new collection from GetColorCollection; LoadSeries
                        // indexes these brushes by series to colour markers and tooltip dots.
                        chartView.ColorModel = new ChartColorModel()
                        {
                            Palette = ChartColorPalette.Custom,
                            CustomBrushes = GetColorCollection(Chart)
                        };

                        break;

                    // Bar and ColumnStacked share one layout: a category X axis with labels
                    // between ticks, and a numeric Y axis.
                    case NorbeRio.Chart.ChartType.Bar:
                    case NorbeRio.Chart.ChartType.ColumnStacked:

                        chartView.ColorModel = new ChartColorModel()
                        {
                            Palette = ChartColorPalette.Custom,
                            CustomBrushes = GetColorCollection(Chart)
                        };

                        chartView.HeightRequest = this.HeightRequest = heightRequest;

                        // Top padding of 30 leaves room above the plot area.
                        chartView.ChartPadding = new Thickness(0, 30, 0, 0);

                        chartView.PrimaryAxis = new CategoryAxis()
                        {
                            LabelPlacement = LabelPlacement.BetweenTicks,
                            LabelStyle = new ChartAxisLabelStyle()
                            {
                                FontFamily = Fonts.Font.GetFontFamily()
                            },
                        };

                        // The numeric axis hides its line and major ticks. Its labels use
                        // "#,##0.00", so 1234.5 is shown as 1,234.50.
                        chartView.SecondaryAxis = new NumericalAxis()
                        {
                        };

                        ((ChartAxis)chartView.SecondaryAxis).AxisLineStyle.StrokeWidth = 0;
                        ((ChartAxis)chartView.SecondaryAxis).MajorTickStyle.TickSize = 0;

                        ((ChartAxis)chartView.SecondaryAxis).LabelStyle = new ChartAxisLabelStyle()
                        {
                            LabelFormat = "#,##0.00",
                            FontSize = (float)WelsaNia.Resources.Constants.Current.FontSize_Small,
                            FontFamily = Fonts.Font.GetFontFamily()
                        };

                        if (ChartLegend != NorbeRio.Chart.ChartLegend.None)
                        {
                            chartView.Legend = new ChartLegend()
                            {
                                IconWidth = 10,
                                IconHeight = 10,
                                DockPosition = legendPlacement,
                                ToggleSeriesVisibility = true,
                                LabelStyle = new ChartLegendLabelStyle()
                                {
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorDark),
                                    FontFamily = Fonts.Font.GetFontFamily()
                                }
                            };
                        }

                        break;

                    // The three line-style types share a layout identical to the column types,
                    // except for the legend dock.
                    case NorbeRio.Chart.ChartType.Spline:
                    case NorbeRio.Chart.ChartType.StepLine:
                    case NorbeRio.Chart.ChartType.Line:

                        if (ChartLegend != NorbeRio.Chart.ChartLegend.None)
                        {
                            // Line charts only dock the legend at Top or Bottom. For example,
                            // ChartLegend.Right on a tablet gives legendPlacement Right, which
                            // falls back to Bottom here.
                            chartView.Legend = new ChartLegend()
                            {
                                IconWidth = 10,
                                IconHeight = 10,
                                DockPosition = (legendPlacement != LegendPlacement.Top) ? LegendPlacement.Bottom : LegendPlacement.Top,
                                ToggleSeriesVisibility = true,
                                LabelStyle = new ChartLegendLabelStyle()
                                {
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorDark),
                                    FontFamily = Fonts.Font.GetFontFamily()
                                }
                            };
                        }

                        chartView.ColorModel = new ChartColorModel()
                        {
                            Palette = ChartColorPalette.Custom,
                            CustomBrushes = GetColorCollection(Chart)
                        };

                        chartView.HeightRequest = this.HeightRequest = heightRequest;

                        chartView.ChartPadding = new Thickness(0, 30, 0, 0);

                        chartView.PrimaryAxis = new CategoryAxis()
                        {
                            LabelPlacement = LabelPlacement.BetweenTicks,
                            LabelStyle = new ChartAxisLabelStyle()
                            {
                                FontFamily = Fonts.Font.GetFontFamily()
                            },
                        };


                        chartView.SecondaryAxis = new NumericalAxis()
                        {
                        };

                        ((ChartAxis)chartView.SecondaryAxis).AxisLineStyle.StrokeWidth = 0;
                        ((ChartAxis)chartView.SecondaryAxis).MajorTickStyle.TickSize = 0;

                        ((ChartAxis)chartView.SecondaryAxis).LabelStyle = new ChartAxisLabelStyle()
                        {
                            LabelFormat = "#,##0.00",
                            FontSize = (float)WelsaNia.Resources.Constants.Current.FontSize_Small,
                            FontFamily = Fonts.Font.GetFontFamily()
                        };
                        break;

                    default:
                        break;

                }


                // Binds the chart's series to this control's ChartSeries, so LoadSeries only has
                // to fill that collection.
                chartView.SetBinding(SfChart.SeriesProperty, new Binding("ChartSeries", source: this));

                this.Content = chartView;
            }
            else
            {
                // With no Chart the view reference is dropped, so the next non-null Chart always
                // takes the rebuild branch in ChartPropertyChanged.
                chartView = null;
            }
        }

        /// <summary>
        /// Recreates all Syncfusion series from Chart.Series, one per model series and in the same
        /// order. ChartSeries.IndexOf in the templates therefore equals the model series index. The
        /// Data lists of the model are changed in place to add placeholder points.
        /// </summary>
        void LoadSeries()
        {
            // Cleared even when Chart is null, so removing the chart or changing legend or size
            // without a chart leaves no series.
            ChartSeries.Clear();

            if (Chart != null)
            {
                // i is the brush index for the current series and advances with serieIndex,
                // wrapping to 0 when it would pass the palette. With 3 brushes and 5 series it
                // runs 0, 1, 2, 0, 1.
                int i = 0;
                for (int serieIndex = 0; serieIndex < Chart.Series.Count; i++, serieIndex++)
                {

                    // Wraps before use, so CustomBrushes[i] below stays in range as long as the
                    // palette is not empty.
                    if (i + 1 > chartView.ColorModel.CustomBrushes.Count)
                    {
                        i = 0;
                    }

                    // Collects every distinct XCoordDisplay across all series, in the order first
                    // seen. It is rebuilt for each series, but placeholders only repeat existing
                    // labels, so the list does not change between iterations.
                    List<string> xAxisGroups = new List<string>();

                    foreach (var serie in Chart.Series)
                    {
                        foreach (var item in serie.Data)
                        {
                            if (!xAxisGroups.Contains(item.XCoordDisplay))
                            {
                                xAxisGroups.Add(item.XCoordDisplay);
                            }
                        }
                    }

                    foreach (string xAxisGroup in xAxisGroups)
                    {
                        // Fills gaps so every series has a point for every category. Example: A
                        // has Jan, Feb, Mar and B has Jan, Mar. For B, Feb is missing at index 1;
                        // B has 2 points, 2 >= 2, so a placeholder is inserted at 1, giving Jan,
                        // Feb, Mar. The placeholder sets only XCoordDisplay.
                        if (!Chart.Series[serieIndex].Data.Any(x => x.XCoordDisplay == xAxisGroup))
                        {
                            int index = xAxisGroups.IndexOf(xAxisGroup);
                            // Inserts at the category's position when the list is long enough,
                            // otherwise appends at the end.
                            if (Chart.Series[serieIndex].Data.Count >= index + 1)
                            {
                                Chart.Series[serieIndex].Data.Insert(index, new NorbeRio.ChartSeriesData { XCoordDisplay = xAxisGroup });
                            }
                            else
                            {
                                Chart.Series[serieIndex].Data.Add(new NorbeRio.ChartSeriesData { XCoordDisplay = xAxisGroup });
                            }
                        }
                    }


                    XyDataSeries series;
                    ChartDataMarker serieDataMarker;

                    // Each case builds one Syncfusion series bound to Chart.Series[serieIndex]. A
                    // type outside the listed cases adds nothing for that series.
                    switch (Chart.Type)
                    {
                        case NorbeRio.Chart.ChartType.Doughnut:

                            // A doughnut series carries its own palette, a fresh
                            // GetColorCollection result, so its slices are coloured per point.
                            // Labels sit outside the ring and markers are hidden.
                            var doughnutSeries = new DoughnutSeries()
                            {
                                EnableAnimation = true,
                                EnableTooltip = true,
                                DataMarkerPosition = CircularSeriesDataMarkerPosition.OutsideExtended,
                                DataMarker = new ChartDataMarker()
                                {
                                    UseSeriesPalette = true,
                                    ShowMarker = false,
                                    ShowLabel = true,
                                    LabelStyle = new DataMarkerLabelStyle()
                                    {
                                        LabelPosition = DataMarkerLabelPosition.Auto
                                    },
                                },
                                ColorModel = new ChartColorModel()
                                {
                                    Palette = ChartColorPalette.Custom,
                                    CustomBrushes = GetColorCollection(Chart)
                                },
                                XBindingPath = "XCoordDisplay",
                                YBindingPath = "YCoordValue",
                            };

                            // Label and ItemsSource are bindings to the model series, so later
                            // changes to its Label or Data flow into the chart without another
                            // LoadSeries.
                            doughnutSeries.SetBinding(DoughnutSeries.LabelProperty, new Binding("Label", source: Chart.Series[serieIndex]));
                            doughnutSeries.SetBinding(DoughnutSeries.ItemsSourceProperty, new Binding("Data", source: Chart.Series[serieIndex]));
                            // Each slice label shows the point's XCoordDisplay on a slightly
                            // transparent background.
                            doughnutSeries.DataMarker.LabelTemplate = new DataTemplate(() =>
                            {
                                var stackLayout = new StackLayout
                                {
                                    BackgroundColor = Color.FromHex(WelsaNia.Resources.Constants.Current.BackgroundColor),
                                    HorizontalOptions = LayoutOptions.End,
                                    Orientation = StackOrientation.Horizontal,
                                    Opacity = 0.9,
                                    Padding = new Thickness(2),
                                    Spacing = 4,
                                };

                                var nameLabel = new SPMLabel
                                {
                                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Micro,
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorDark),
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center
                                };

                                nameLabel.SetBinding(Label.TextProperty, "XCoordDisplay");

                                stackLayout.Children.Add(nameLabel);

                                stackLayout.BindingContextChanged += (o, e) =>
                                {
                                    NorbeRio.ChartSeriesData data = stackLayout.BindingContext as NorbeRio.ChartSeriesData;
                                    if (data != null)
                                    {
                                        int j = this.ChartSeries.IndexOf(doughnutSeries);
                                        int k = this.Chart.Series[j].Data.IndexOf(data);
                                    }
                                };

                                return stackLayout;
                            });

                            // Adds a tooltip behaviour with the theme's dark colour to the view's
                            // behaviours, alongside the one added in InitializeChart.
                            var customToolTipBehavior = new CustomToolTipBehavior()
                            {
                                BackgroundColor = Color.FromHex(WelsaNia.Resources.Constants.Current.DarkColor)
                            };

                            chartView.ChartBehaviors.Add(customToolTipBehavior);

                            // Doughnut tooltip: a 6-unit coloured dot next to the category name, a
                            // 1-unit divider and the value.
                            doughnutSeries.TooltipTemplate = new DataTemplate(() =>
                            {
                                var viewCell = new ViewCell();

                                var outterStackLayout = new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    Padding = new Thickness(0),
                                    Spacing = 5,
                                };

                                var boxGrid = new Grid
                                {
                                    Padding = new Thickness(0),
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                };

                                boxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
                                boxGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6) });

                                var circle = new Frame()
                                {
                                    BorderColor = Color.FromHex(WelsaNia.Resources.Constants.Current.LightColor),
                                    HeightRequest = 6,
                                    WidthRequest = 6,
                                    CornerRadius = 3,
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                };

                                boxGrid.Children.Add(circle, 0, 0);

                                var innerStackLayout = new StackLayout
                                {
                                    Padding = new Thickness(0),
                                    Spacing = 2,
                                    Orientation = StackOrientation.Vertical
                                };

                                var nameLabel = new SPMLabel
                                {
                                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Micro,
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight)
                                };

                                nameLabel.SetBinding(Label.TextProperty, "XCoordDisplay");

                                var divider = new StackLayout
                                {
                                    Padding = new Thickness(0),
                                    HeightRequest = 1,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    BackgroundColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight)
                                };

                                var valueLabel = new SPMLabel()
                                {
                                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Micro,
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight)
                                };

                                // "{0:n2}" shows two decimals with group separators in the current
                                // culture, so 1234.5 becomes 1,234.50 under en-US.
                                valueLabel.SetBinding(Label.TextProperty, "YCoordValue", stringFormat: "{0:n2}");

                                innerStackLayout.Children.Add(nameLabel);
                                innerStackLayout.Children.Add(divider);
                                innerStackLayout.Children.Add(valueLabel);

                                outterStackLayout.Children.Add(boxGrid);
                                outterStackLayout.Children.Add(innerStackLayout);

                                // The dot colour is known only after the tooltip gets its data
                                // point. It uses that point's position in its model series, modulo
                                // the palette size; with 4 brushes the point at index 5 takes
                                // brush 1.
                                innerStackLayout.BindingContextChanged += (o, e) =>
                                {
                                    NorbeRio.ChartSeriesData data = innerStackLayout.BindingContext as NorbeRio.ChartSeriesData;
                                    if (data != null)
                                    {
                                        int j = this.ChartSeries.IndexOf(doughnutSeries);
                                        int k = this.Chart.Series[j].Data.IndexOf(data);

                                        circle.BackgroundColor = doughnutSeries.ColorModel.CustomBrushes[k % doughnutSeries.ColorModel.CustomBrushes.Count];
                                    }
                                };

                                viewCell = new ViewCell
                                {
                                    View = outterStackLayout
                                };

                                return viewCell;
                            });


                            ChartSeries.Add(doughnutSeries);

                            break;

                        case NorbeRio.Chart.ChartType.Bar:

                            // The marker border takes this series' brush i and the fill takes the
                            // theme's light colour, so markers match the series colour from the
                            // chart palette.
                            var columnSeries = new ColumnSeries()
                            {
                                EnableAnimation = true,
                                EnableTooltip = true,
                                DataMarker = new ChartDataMarker()
                                {
                                    UseSeriesPalette = true,
                                    ShowMarker = true,
                                    ShowLabel = false,
                                    MarkerBorderWidth = 0.5,
                                    MarkerBorderColor = chartView.ColorModel.CustomBrushes[i],
                                    MarkerColor = Color.FromHex(WelsaNia.Resources.Constants.Current.LightColor)
                                },
                                XBindingPath = "XCoordDisplay",
                                YBindingPath = "YCoordValue"
                            };

                            // Builds a column tooltip showing a dot in the series colour, the
                            // category name and the value.
                            columnSeries.TooltipTemplate = new DataTemplate(() =>
                            {
                                var viewCell = new ViewCell();

                                // Finds this series' position when the template is inflated and
                                // reduces it by the palette size until it fits. With 3 brushes,
                                // series 4 becomes 1, the same brush as i in the loop.
                                int index = this.ChartSeries.IndexOf(columnSeries);
                                for (; index >= chartView.ColorModel.CustomBrushes.Count; index -= chartView.ColorModel.CustomBrushes.Count) ;

                                var outterStackLayout = new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    Padding = new Thickness(0),
                                    Spacing = 5,
                                };

                                var boxGrid = new Grid
                                {
                                    Padding = new Thickness(0),
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                };

                                boxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
                                boxGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6) });

                                var circle = new Frame()
                                {
                                    BackgroundColor = chartView.ColorModel.CustomBrushes[index],
                                    HeightRequest = 6,
                                    WidthRequest = 6,
                                    CornerRadius = 3,
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                };

                                boxGrid.Children.Add(circle, 0, 0);

                                var innerStackLayout = new StackLayout
                                {
                                    Padding = new Thickness(0),
                                    Spacing = 2,
                                    Orientation = StackOrientation.Vertical
                                };


                                var nameLabel = new SPMLabel()
                                {
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    Padding = new Thickness(0, 0, 0, 0),
                                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Micro,
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight)
                                };

                                nameLabel.SetBinding(Label.TextProperty, "XCoordDisplay");

                                var divider = new StackLayout
                                {
                                    Padding = new Thickness(0),
                                    HeightRequest = 1,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    BackgroundColor = Color.FromHex(WelsaNia.Resources.Constants.Current.LightColor)
                                };

                                var valueLabel = new SPMLabel()
                                {
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    Padding = new Thickness(0, 0, 0, 0),
                                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Micro,
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight)
                                };

                                valueLabel.SetBinding(Label.TextProperty, "YCoordValue", stringFormat: "{0:n2}");

                                innerStackLayout.Children.Add(nameLabel);
                                innerStackLayout.Children.Add(divider);
                                innerStackLayout.Children.Add(valueLabel);

                                outterStackLayout.Children.Add(boxGrid);
                                outterStackLayout.Children.Add(innerStackLayout);

                                viewCell = new ViewCell
                                {
                                    View = outterStackLayout
                                };

                                return viewCell;
                            });

                            // Binds label and data to the model series, as for the doughnut case.
                            columnSeries.SetBinding(ColumnSeries.LabelProperty, new Binding("Label", source: Chart.Series[serieIndex]));
                            columnSeries.SetBinding(ColumnSeries.ItemsSourceProperty, new Binding("Data", source: Chart.Series[serieIndex]));
                            ChartSeries.Add(columnSeries);

                            break;
                        case NorbeRio.Chart.ChartType.ColumnStacked:

                            // Same marker scheme as Bar; stacking of the series is done by the
                            // StackingColumnSeries type itself.
                            var stackedColumnSeries = new StackingColumnSeries()
                            {
                                EnableAnimation = true,
                                EnableTooltip = true,
                                DataMarker = new ChartDataMarker()
                                {
                                    UseSeriesPalette = true,
                                    ShowMarker = true,
                                    ShowLabel = false,
                                    MarkerBorderWidth = 0.5,
                                    MarkerBorderColor = chartView.ColorModel.CustomBrushes[i],
                                    MarkerColor = Color.FromHex(WelsaNia.Resources.Constants.Current.LightColor)
                                },
                                XBindingPath = "XCoordDisplay",
                                YBindingPath = "YCoordValue"
                            };


                            stackedColumnSeries.TooltipTemplate = new DataTemplate(() =>
                            {
                                var viewCell = new ViewCell();

                                // Same colour-index reduction as the Bar tooltip, giving the brush
                                // i that was used for this series.
                                int index = this.ChartSeries.IndexOf(stackedColumnSeries);
                                for (; index >= chartView.ColorModel.CustomBrushes.Count; index -= chartView.ColorModel.CustomBrushes.Count) ;

                                var outterStackLayout = new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    Padding = new Thickness(0),
                                    Spacing = 5,
                                };

                                var boxGrid = new Grid
                                {
                                    Padding = new Thickness(0),
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                };

                                boxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
                                boxGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6) });

                                var circle = new Frame()
                                {
                                    BackgroundColor = chartView.ColorModel.CustomBrushes[index],
                                    HeightRequest = 6,
                                    WidthRequest = 6,
                                    CornerRadius = 3,
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                };

                                boxGrid.Children.Add(circle, 0, 0);

                                var innerStackLayout = new StackLayout
                                {
                                    Padding = new Thickness(0),
                                    Spacing = 2,
                                    Orientation = StackOrientation.Vertical
                                };


                                var nameLabel = new SPMLabel()
                                {
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    Padding = new Thickness(0, 0, 0, 0),
                                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Micro,
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight)
                                };

                                // Unlike the Bar tooltip, the name shows the series Label, not the
                                // category. The source is Chart.Series at this series' index in
                                // ChartSeries, which works because both lists share the same
                                // order.
                                nameLabel.SetBinding(Label.TextProperty, new Binding("Label", source: Chart.Series[ChartSeries.IndexOf(stackedColumnSeries)]));

                                var divider = new StackLayout
                                {
                                    Padding = new Thickness(0),
                                    HeightRequest = 1,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    BackgroundColor = Color.FromHex(WelsaNia.Resources.Constants.Current.LightColor)
                                };

                                var valueLabel = new SPMLabel()
                                {
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    Padding = new Thickness(0, 0, 0, 0),
                                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Micro,
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight)
                                };

                                valueLabel.SetBinding(Label.TextProperty, "YCoordValue", stringFormat: "{0:n2}");

                                innerStackLayout.Children.Add(nameLabel);
                                innerStackLayout.Children.Add(divider);
                                innerStackLayout.Children.Add(valueLabel);

                                outterStackLayout.Children.Add(boxGrid);
                                outterStackLayout.Children.Add(innerStackLayout);

                                viewCell = new ViewCell
                                {
                                    View = outterStackLayout
                                };

                                return viewCell;
                            });

                            // Label and data bindings point at the model series currently being
                            // processed.
                            stackedColumnSeries.SetBinding(StackingColumnSeries.LabelProperty, new Binding("Label", source: Chart.Series[serieIndex]));
                            stackedColumnSeries.SetBinding(StackingColumnSeries.ItemsSourceProperty, new Binding("Data", source: Chart.Series[serieIndex]));
                            ChartSeries.Add(stackedColumnSeries);

                            break;

                        case NorbeRio.Chart.ChartType.Spline:
                        case NorbeRio.Chart.ChartType.StepLine:
                        case NorbeRio.Chart.ChartType.Line:

                            // Spline and Line get their own types; any other type reaching this
                            // case, which is StepLine, gets StepLineSeries.
                            series = null;

                            if (Chart.Type == NorbeRio.Chart.ChartType.Spline)
                            {
                                series = new SplineSeries();
                            }
                            else if (Chart.Type == NorbeRio.Chart.ChartType.Line)
                            {
                                series = new LineSeries();
                            }
                            else
                            {
                                series = new StepLineSeries();
                            }

                            // The legend icon follows the series shape, and markers use the series
                            // brush i as their border.
                            series.LegendIcon = ChartLegendIcon.SeriesType;
                            series.EnableAnimation = true;
                            series.EnableTooltip = true;
                            serieDataMarker = new ChartDataMarker()
                            {
                                ShowMarker = true,
                                ShowLabel = false,
                                MarkerBorderWidth = 0.5,
                                MarkerBorderColor = chartView.ColorModel.CustomBrushes[i],
                                MarkerColor = Color.FromHex(WelsaNia.Resources.Constants.Current.LightColor)
                            };

                            series.DataMarker = serieDataMarker;

                            series.XBindingPath = "XCoordDisplay";
                            series.YBindingPath = "YCoordValue";

                            // The tooltip dot uses the wrapped series index, and the name is the
                            // series Label.
                            series.TooltipTemplate = new DataTemplate(() =>
                            {
                                var viewCell = new ViewCell();

                                int index = this.ChartSeries.IndexOf(series);
                                for (; index >= chartView.ColorModel.CustomBrushes.Count; index -= chartView.ColorModel.CustomBrushes.Count) ;

                                var outterStackLayout = new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    Padding = new Thickness(0),
                                    Spacing = 5,
                                };

                                var boxGrid = new Grid
                                {
                                    Padding = new Thickness(0),
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                };

                                boxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
                                boxGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6) });

                                var circle = new Frame()
                                {
                                    BorderColor = Color.FromHex(WelsaNia.Resources.Constants.Current.LightColor),
                                    BackgroundColor = chartView.ColorModel.CustomBrushes[index],
                                    HeightRequest = 6,
                                    WidthRequest = 6,
                                    CornerRadius = 3,
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                };

                                boxGrid.Children.Add(circle, 0, 0);

                                var innerStackLayout = new StackLayout
                                {
                                    Padding = new Thickness(0),
                                    Spacing = 2,
                                    Orientation = StackOrientation.Vertical
                                };


                                // The name is read once when the tooltip view is built, not bound,
                                // so it shows the Label at that moment.
                                var nameLabel = new SPMLabel()
                                {
                                    Text = Chart.Series[ChartSeries.IndexOf(series)].Label,
                                    Padding = new Thickness(0, 0, 0, 0),
                                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Micro,
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight)
                                };

                                var divider = new StackLayout
                                {
                                    Padding = new Thickness(0),
                                    HeightRequest = 1,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    BackgroundColor = Color.FromHex(WelsaNia.Resources.Constants.Current.LightColor)
                                };

                                var valueLabel = new SPMLabel()
                                {
                                    FontSize = WelsaNia.Resources.Constants.Current.FontSize_Micro,
                                    TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorLight),
                                    Padding = new Thickness(0, 0, 0, 0)
                                };

                                valueLabel.SetBinding(Label.TextProperty, "YCoordValue", stringFormat: "{0:n2}");

                                innerStackLayout.Children.Add(nameLabel);
                                innerStackLayout.Children.Add(divider);
                                innerStackLayout.Children.Add(valueLabel);

                                outterStackLayout.Children.Add(boxGrid);
                                outterStackLayout.Children.Add(innerStackLayout);

                                viewCell = new ViewCell
                                {
                                    View = outterStackLayout
                                };

                                return viewCell;
                            });

                            // Binds the series' label and data to the model series; the
                            // LabelProperty and ItemsSourceProperty fields named through
                            // ColumnSeries are passed to a line-type series here.
                            series.SetBinding(ColumnSeries.LabelProperty, new Binding("Label", source: Chart.Series[serieIndex]));
                            series.SetBinding(ColumnSeries.ItemsSourceProperty, new Binding("Data", source: Chart.Series[serieIndex]));
                            ChartSeries.Add(series);
                            break;
                        default:
                            break;
                    }

                }
            }

            // Raises the change for ChartSeries so the SfChart's binding sees the refilled
            // collection.
            OnPropertyChanged("ChartSeries");
        }

        /// <summary>
        /// Returns a new colour collection on every call. It holds the model's hex colours in
        /// order, or the theme's primary, secondary and tertiary colours when Colors is null or
        /// empty, so the palette has at least one brush whenever Colors is null or empty.
        /// </summary>
        private ChartColorCollection GetColorCollection(NorbeRio.Chart chart)
        {
            var colorModel = new ChartColorCollection();
            if (chart.Colors != null && chart.Colors.Length > 0)
            {
                foreach (var color in chart.Colors)
                {
                    // Each entry must be a hex string that Color.FromHex can read; one brush is
                    // added per entry, duplicates included.
                    colorModel.Add(Color.FromHex(color));
                }
            }
            else
            {
                colorModel.Add(Color.FromHex(WelsaNia.Resources.Constants.Current.PrimaryColor));
                colorModel.Add(Color.FromHex(WelsaNia.Resources.Constants.Current.SecondaryColor));
                colorModel.Add(Color.FromHex(WelsaNia.Resources.Constants.Current.TertiaryColor));
            }

            return colorModel;
        }
    }
}
