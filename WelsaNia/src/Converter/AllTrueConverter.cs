/*
 * Multi-binding converter that returns false as soon as one bound value is the boolean false, and
 * true otherwise. Entries that are not bool, null included, are skipped, so { true, null } and an
 * empty array both give true. ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class AllTrueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = true;

            foreach (var value in values)
            {
                if (value is bool)
                {
                    if ((bool)value == false)
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
