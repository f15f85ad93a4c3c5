/*
 * Looks up a localized text in a string dictionary, using the binding parameter as the key.
 * Appending the suffix "_NOTEMPTY" to the key makes a missing or empty entry show "-" instead of
 * null. Values that are not a Dictionary<string, string> always return null, even with the suffix,
 * because the fallback is only set inside the dictionary branch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class LocalesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string fallback = null;
            if (value is Dictionary<string, string> values)
            {
                string key = parameter as string;

                if (key != null && key.EndsWith("_NOTEMPTY"))
                {
                    // Example: parameter "Title_NOTEMPTY" becomes key "Title" with fallback "-".
                    // Plain "Title" keeps the fallback null.
                    key = key.Substring(0, key.Length - "_NOTEMPTY".Length);
                    fallback = "-";
                }

                // An entry that exists but is empty is treated as missing, so the fallback is
                // returned.
                if (values != null && !string.IsNullOrEmpty(key) && values.ContainsKey(key) && !string.IsNullOrEmpty(values[key]))
                {
                    return values[key];
                }
            }

            return fallback;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
