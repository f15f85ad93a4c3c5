/*
 * Multi-binding converter that returns true at the first bound value that is the boolean true, and
 * false otherwise. So { false, "x" } and an empty array both give false, and non-bool entries
 * never count. ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class AnyTrueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (var v in values)
            {
                if (v is bool b)
                {
                    if (b == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
