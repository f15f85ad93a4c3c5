using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class StringIsNotNullBooleanConverter : IValueConverter
    {
        /// <summary>
        /// True when the text is null or empty, the opposite of StringIsNullBooleanConverter: the
        /// bindings use it for what stands in when a text is missing (the generic PDF title, the
        /// close icon of a cancel button without text, a title spanning an empty subtitle's row).
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
