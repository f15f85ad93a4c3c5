/*
 * Picks a row background from an int row index passed as the value with the parameter "RowColor".
 * Even indexes get the light theme color and odd indexes get white, for example 0 gives light and
 * 1 gives white. Any other parameter or a non-int value returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class SPCheckedDataGridConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is string param)
            {
                if (param == "RowColor")
                {
                    if (value is int item)
                    {
                        // A negative odd index gives -1 from %, not 0, so it is also shown white.
                        if (item % 2 == 0) return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.LightColor);
                        return Xamarin.Forms.Color.FromHex("#ffffff");
                    }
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
