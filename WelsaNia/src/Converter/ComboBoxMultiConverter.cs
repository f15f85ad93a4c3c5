/*
 * Turns a combo-box entry into its display value from a two-value multi-binding: the entry itself
 * and the name of the property to show. Reflection reads that property from the entry's runtime
 * type.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class ComboBoxMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other number of bound values yields null.
            if (values.Length != 2)
            {
                return null;
            }

            dynamic entry = values[0];
            var memberName = values[1] as string;

            if (entry != null)
            {
                try
                {
                    // With no member name, or when the lookup fails, the entry's string form is
                    // shown instead. For example, a name the type has no property for makes
                    // GetProperty return null, and the exception that follows lands in the catch.
                    if (string.IsNullOrEmpty(memberName))
                    {
                        return string.Format("{0}", entry);
                    }

                    return entry?.GetType().GetProperty(memberName).GetValue(entry, null);
                }
                catch
                {
                    return string.Format("{0}", entry);
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
