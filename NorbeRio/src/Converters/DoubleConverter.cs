/*
 * Converts between double values and their display strings. ToDisplayValue formats only boxed
 * doubles, and TryParseValue turns doubles, bools, other numeric types and strings into a boxed
 * double.
 */
using System;
using System.Globalization;

namespace NorbeRio.Converters
{
    public class DoubleConverter : IValueConverter
    {
        public const string DefaultFormat = "#,0.00";

        public string GetDefaultFormat() => DefaultFormat;

        /// <summary>
        /// Formats with the current culture, so under the default format 1234.5 reads "1,234.50"
        /// with English separators. Any non-double, including null or an int, gives an empty
        /// string.
        /// </summary>
        public string ToDisplayValue(object value, string format)
        {
            if (string.IsNullOrEmpty(format))
                format = DefaultFormat;

            if (value is double)
                return ((double)value).ToString(format);

            return string.Empty;
        }

        public bool TryParseValue(object value, string format, out object result)
        {
            if (string.IsNullOrEmpty(format))
                format = DefaultFormat;

            if (value != null)
            {
                if (value is double)
                {
                    result = (double)value;
                    return true;
                }

                if (value is bool)
                {
                    result = ((bool)value) ? 1.0 : 0.0;
                    return true;
                }

                if (ValueConverter.IsNumericType(value.GetType()))
                {
                    result = Convert.ChangeType(value, TypeCode.Double);
                    return true;
                }

                // Strings are trimmed and parsed in the current culture with thousands separators
                // allowed, so " 1,234.5 " gives 1234.5 under English settings. An empty string
                // succeeds with a null result. A whitespace-only string trims to empty and fails.
                if (value is string s)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        if (double.TryParse(s.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out double v))
                        {
                            result = v;
                            return true;
                        }
                    }
                    else
                    {
                        result = null;
                        return true;
                    }
                }
            }

            result = null;
            return false;
        }

        public Type GetValueType() => typeof(double);
    }
}
