using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class AvatarTextConverter : IValueConverter
    {
        /// <summary>
        /// The initials shown in a contact's avatar circle: the first letters of the first two
        /// words of the name, upper case ("Anna Muster" gives "AM"); no name gives empty text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var words = $"{value}".Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new string(words.Take(2).Select(x => char.ToUpper(x[0])).ToArray());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
