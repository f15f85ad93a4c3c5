/*
 * Describes chart data as a type, an optional color list and a list of series. Each series holds
 * labelled points whose X and Y carry both a raw value and a display string. The nested enums add
 * English aliases that share the underlying value of the German or first-named member, so Bar
 * equals Column.
 */
using System.Collections.Generic;

namespace NorbeRio
{
    public class Chart
    {
        public enum ChartType
        {
            None,
            Spline,
            Column, Bar = Column,
            Pie, Doughnut = Pie,
            Line,
            StepLine,
            StackedColumn, ColumnStacked = StackedColumn
        }

        public enum ChartSize
        {
            Klein, Mittel, Gross,
            Default = Klein, Medium = Mittel, Large = Gross
        }

        public enum ChartLegend
        {
            Keine, Links, Rechts, Oben, Unten,
            /// <summary>
            /// Oben has no English alias, so parsing the name Top as a ChartLegend fails.
            /// </summary>
            None = Keine, Left = Links, Right = Rechts, Bottom = Unten
        }

        public ChartType Type { get; set; }
        public string[] Colors { get; set; }

        public List<ChartSeries> Series { get; set; } = new List<ChartSeries>();
    }

    public class ChartSeries
    {
        public string Label { get; set; }
        public List<ChartSeriesData> Data { get; set; } = new List<ChartSeriesData>();
    }

    public class ChartSeriesData
    {
        public object XCoordValue { get; set; }
        public string XCoordDisplay { get; set; }
        public object YCoordValue { get; set; }
        public string YCoordDisplay { get; set; }
    }
}
