/*
 * Returns false when the bound value and the parameter count as equal, and true otherwise.
 * Equality here means the same reference, or the same int, double, bool or float value when both
 * sides are that type. There is no Equals call and no string comparison. So an int 3 against the
 * XAML string "3" gives true, and equal strings that are separate instances also give true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class IsNotEqualConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is a reference comparison on boxed objects. Two separately boxed equal ints are
            // different references, so they rely on the typed checks below. Two nulls return false
            // here.
            if (value == parameter) return false;
            if (value is int && parameter is int)
            {
                if ((int)value == (int)parameter)
                {
                    return false;
                }
            }
            if (value is double && parameter is double)
            {
                if ((double)value == (double)parameter)
                {
                    return false;
                }
            }

            if (value is bool && parameter is bool)
            {
                if ((bool)value == (bool)parameter)
                {
                    return false;
                }
            }

            if (value is float && parameter is float)
            {
                if ((float)value == (float)parameter)
                {
                    return false;
                }
            }
            // Mixed types, such as an int and a double, or an int and a string, are never treated
            // as equal, even with the same numeric value.
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
