using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class IsEqualMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// True when all values are equal by Equals (e.g. a list item and the selected item); two
        /// nulls count as equal, and fewer than two values give false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2)
            {
                return false;
            }

            for (int i = 1; i < values.Length; i++)
            {
                if (!Equals(values[0], values[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
