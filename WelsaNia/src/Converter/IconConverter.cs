using System;
using System.Globalization;
using WelsaNia.Tools;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class IconConverter : IValueConverter
    {
        /// <summary>
        /// An icon name (a keyword or a file name such as "Paar.svg") to its embedded SVG; null or
        /// empty gives no image.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var icon = value as string;
            return string.IsNullOrEmpty(icon) ? null : ImageSourceManager.Current.FromIconName(icon);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
