/*
 * Converts between fractions stored as doubles and percent text. Display multiplies by 100 through
 * the percent format, and string parsing divides by 100 to match. Numeric inputs pass through
 * unscaled.
 */
using System;
using System.Globalization;

namespace NorbeRio.Converters
{
    public class ProzentConverter : IValueConverter
    {
        public const string DefaultFormat = "0.00%";

        public string GetDefaultFormat() => DefaultFormat;

        /// <summary>
        /// Under the default format, 0.125 shows as "12.50%", with the separator taken from the
        /// current culture. Non-double values give an empty string.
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

                // Numbers are taken as fractions already. The double 12.5 stays 12.5 and displays
                // as "1250.00%", unlike the string "12.5".
                if (ValueConverter.IsNumericType(value.GetType()))
                {
                    result = Convert.ChangeType(value, TypeCode.Double);
                    return true;
                }

                if (value is string s)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        // The trailing '%' is stripped after trimming, and the number style allows
                        // the leftover space. So "12.5 %" parses to 12.5 and yields 0.125.
                        if (double.TryParse(s.Trim().TrimEnd('%'), NumberStyles.Number, CultureInfo.CurrentCulture, out double v))
                        {
                            result = v / 100;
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
