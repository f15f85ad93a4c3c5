/*
 * Maps a bound flag to FontAttributes, so a binding can switch text to bold from a bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class BoolToBoldAttributeConverter : IValueConverter
    {
        /// <summary>
        /// true gives bold text; anything else gives plain text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? FontAttributes.Bold : FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bold cannot be mapped back to a bool, so this converter suits only one-way bindings,
            // and converting back throws.
            throw new NotImplementedException();
        }
    }
}
