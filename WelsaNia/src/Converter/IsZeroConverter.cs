using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class IsZeroConverter : IValueConverter
    {
        /// <summary>
        /// True for a number equal to 0 (e.g. an empty list's Count); null and non-numbers give
        /// false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case int i: return i == 0;
                case long l: return l == 0;
                case short s: return s == 0;
                case double d: return d == 0;
                case decimal m: return m == 0;
                case float f: return f == 0;
                default: return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
