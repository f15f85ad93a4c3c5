/*
 * Supplies layout and style values for a data grid, chosen by the string parameter. It maps field
 * alignment to text alignment and colors the ascending and descending sort arrows from the
 * column's sort mode. It also alternates row colors by index, and picks spacing, font sizes and
 * padding from a bool (true selects the larger value). The result type differs per case:
 * TextAlignment, Color, int, font-size value or Thickness. Any case whose value has the wrong type
 * falls through to null, except Alignment and the sort colors, which always return a value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class SPDataGridConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is string param)
            {
                switch (param)
                {
                    case "Alignment":
                        // A value that is not a FieldAlignment, including null, still yields
                        // Start, both here and in the default case for unlisted enum members.
                        if (value is NorbeRio.DataField.FieldAlignment textAlignAlignment)
                        {
                            switch (textAlignAlignment)
                            {
                                case NorbeRio.DataField.FieldAlignment.Left:
                                    return Xamarin.Forms.TextAlignment.Start;
                                case NorbeRio.DataField.FieldAlignment.Right:
                                    return Xamarin.Forms.TextAlignment.End;
                                case NorbeRio.DataField.FieldAlignment.Center:
                                    return Xamarin.Forms.TextAlignment.Center;
                                default:
                                    return Xamarin.Forms.TextAlignment.Start;
                            }
                        }
                        return Xamarin.Forms.TextAlignment.Start;
                    case "Color_SortAsc":
                        // Only the ascending arrow is highlighted for Asc. Any other mode, or a
                        // non-SortMode value, gets the placeholder color, so with no sort both
                        // arrows are dimmed.
                        if (value is WelsaNia.Controls.SPDataGridColumn.SortMode sort1 && sort1 == Controls.SPDataGridColumn.SortMode.Asc)
                        {
                            return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.PrimaryColor);
                        }
                        else
                        {
                            return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.PlaceholderColor);
                        }
                    case "Color_SortDesc":
                        // The descending arrow mirrors the ascending one. Exactly one arrow is
                        // highlighted at most, because a single mode cannot equal both Asc and
                        // Desc.
                        if (value is WelsaNia.Controls.SPDataGridColumn.SortMode sort2 && sort2 == Controls.SPDataGridColumn.SortMode.Desc)
                        {
                            return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.PrimaryColor);
                        }
                        else
                        {
                            return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.PlaceholderColor);
                        }
                    case "RowColor":
                        // The row index alternates the color: even indexes such as 0 and 2 get the
                        // light color, and odd ones get white.
                        if (value is int item)
                        {
                            if (item % 2 == 0) return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.LightColor);
                            return Xamarin.Forms.Color.FromHex("#ffffff");
                        }
                        else return null;
                    case "ColumnSpacing":
                        // The result is a boxed int, 8 when true and 2 when false. A non-bool
                        // value breaks out to the final null.
                        if (value is bool bolVal)
                        {
                            if (bolVal)
                                return 8;
                            else
                                return 2;
                        }
                        break;
                    case "FontSize":
                        // Header and cell text use separate size pairs. Here true gives Medium and
                        // false gives Small, while FontSizeText uses Normal and Micro.
                        if (value is bool boolVal)
                        {
                            if (boolVal)
                                return Resources.Constants.Current.FontSize_Medium;
                            else
                                return Resources.Constants.Current.FontSize_Small;
                        }
                        break;
                    case "FontSizeText":
                        if (value is bool boolValText)
                        {
                            if (boolValText)
                                return Resources.Constants.Current.FontSize_Normal;
                            else
                                return Resources.Constants.Current.FontSize_Micro;
                        }
                        break;
                    case "RowPadding":
                        if (value is bool boolValDataTable)
                        {
                            // Thickness(0, 4) sets 0 horizontal and 4 vertical padding. False
                            // halves the vertical padding to 2.
                            if (boolValDataTable)
                                return new Thickness(0, 4);
                            else
                                return new Thickness(0, 2);
                        }
                        break;
                }

            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
