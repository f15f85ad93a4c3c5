/*
 * Converts between int values and display strings. Only boxed ints are formatted, while parsing
 * accepts ints, bools (true is 1), other numeric types and strings.
 */
using System;
using System.Globalization;

namespace NorbeRio.Converters
{
    public class IntegerConverter : IValueConverter
    {
        public const string DefaultFormat = "0";

        public string GetDefaultFormat() => DefaultFormat;

        /// <summary>
        /// The default format "0" prints plain digits, so 1234 shows as "1234" with no separators.
        /// A long or double argument gives an empty string.
        /// </summary>
        public string ToDisplayValue(object value, string format)
        {
            if (string.IsNullOrEmpty(format))
                format = DefaultFormat;

            if (value is int)
                return ((int)value).ToString(format);

            return string.Empty;
        }

        public bool TryParseValue(object value, string format, out object result)
        {
            if (string.IsNullOrEmpty(format))
                format = DefaultFormat;

            if (value != null)
            {
                if (value is int)
                {
                    result = (int)value;
                    return true;
                }

                if (value is bool)
                {
                    result = ((bool)value) ? 1 : 0;
                    return true;
                }

                // ChangeType rounds fractional sources; a value outside the int range, for example
                // a long above 2147483647, throws OverflowException and fails the parse.
                if (ValueConverter.IsNumericType(value.GetType()))
                {
                    try
                    {
                        // Rounding goes half to even, so 2.5 becomes 2 and 3.5 becomes 4.
                        result = Convert.ChangeType(value, TypeCode.Int32);
                        return true;
                    }
                    catch (OverflowException)
                    {
                        result = null;
                        return false;
                    }
                }

                // Strings are trimmed and parsed in the current culture with thousands separators
                // allowed, so "1,234" gives 1234 under English settings. Text beyond the int range
                // fails, and an empty string succeeds with a null result.
                if (value is string s)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        if (int.TryParse(s.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out int v))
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

        public Type GetValueType() => typeof(int);
    }
}
