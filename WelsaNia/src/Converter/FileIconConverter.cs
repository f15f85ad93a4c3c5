using System;
using System.Globalization;
using WelsaNia.Tools;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class FileIconConverter : IValueConverter
    {
        /// <summary>
        /// A file name to the icon of its extension; null or empty gives no image.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fileName = value as string;
            return string.IsNullOrEmpty(fileName) ? null : ImageSourceManager.Current.FromFileExtesions(fileName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
