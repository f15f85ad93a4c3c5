/*
 * Multi-binding converter that returns true unless at least one bound value is the boolean true.
 * Null and non-bool entries are ignored, so an empty array or { null, "x" } gives true.
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class AllFalseConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = true;

            foreach (var value in values)
            {
                if (value is bool && (bool)value == true)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
