/*
 * Returns true when the bound value equals the binding parameter. It first tries Equals and then
 * the invariant string forms, so values of different types can still match, such as an int from
 * the view model and a string from XAML. If either side is null, true comes only when both are
 * null. ProvideValue lets the converter be used inline as a markup extension.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class IsEqualConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && parameter != null)
            {
                // Comparing the formatted text lets an int 3 match the XAML parameter "3", since
                // both format to "3". Enums also match their member name given as a string.
                if (value.Equals(parameter) || string.Format("{0}", value) == string.Format("{0}", parameter))
                {
                    return true;
                }
            }
            // This reference check covers the case where both are null. When only one side is
            // null, the result is false.
            if (value == parameter) return true;
            if (value is int && parameter is int)
            {
                if ((int)value == (int)parameter)
                {
                    return true;
                }
            }
            if (value is double && parameter is double)
            {
                if ((double)value == (double)parameter)
                {
                    return true;
                }
            }

            if (value is bool && parameter is bool)
            {
                if ((bool)value == (bool)parameter)
                {
                    return true;
                }
            }

            if (value is float && parameter is float)
            {
                if ((float)value == (float)parameter)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The converter is one-way only. Any two-way binding that pushes a value back throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
