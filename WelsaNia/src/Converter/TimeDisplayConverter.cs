using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class TimeDisplayConverter : IValueConverter
    {
        /// <summary>
        /// A point in time as dd.MM.yyyy HH:mm (a message's time, shown without any other date);
        /// anything other than a DateTime, null included, shows as empty text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString("dd.MM.yyyy HH:mm") : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
