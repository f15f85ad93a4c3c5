using System;
using System.Globalization;
using WelsaNia.Fonts;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class IconIsNotNoneToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// True when an icon is set, i.e. the value is an IconFontCode other than None.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IconFontCode icon && icon != IconFontCode.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
