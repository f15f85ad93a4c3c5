using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Negates a bool; anything else, null included, counts as false and gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
