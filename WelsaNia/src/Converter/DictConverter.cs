/*
 * Reads one column from a row stored as a string-keyed dictionary, using the converter parameter
 * as the column name. A missing dictionary, a null name or an absent key gives null.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    class DictConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dict = value as Dictionary<string, Object>;
            if (dict != null)
            {
                var column = parameter as string;
                if (column != null && dict.ContainsKey(column))
                {
                    return dict[column];
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back-conversion only reports whether a value is present: any non-null value gives
            // true.
            if (value != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns this same converter instance.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
