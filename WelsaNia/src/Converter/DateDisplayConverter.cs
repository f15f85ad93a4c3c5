using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class DateDisplayConverter : IValueConverter
    {
        /// <summary>
        /// A date as dd.MM.yyyy; anything other than a DateTime, null included, shows as empty
        /// text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString("dd.MM.yyyy") : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
