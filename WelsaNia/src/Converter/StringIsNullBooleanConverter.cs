using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class StringIsNullBooleanConverter : IValueConverter
    {
        /// <summary>
        /// True when the text is not null or empty: every binding uses it to show an element only
        /// when its text is there (a caption, a help text, a message), so it answers the other
        /// way round from what its name reads. StringIsNotNullBooleanConverter is its opposite.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
