/*
 * Converts any value to text. Strings pass through, other values go through string.Format, and
 * null becomes an empty string.
 */
using System;

namespace NorbeRio.Converters
{
    public class TextConverter : IValueConverter
    {
        public string GetDefaultFormat() => null;

        public string ToDisplayValue(object value, string format)
        {
            if (value != null)
            {
                if (value is string)
                    return (string)value;

                return string.Format("{0}", value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Never fails. Null yields string.Empty rather than null, so a text field always passes a
        /// parse check. Non-strings format with the current culture, so 1.5 reads "1,5" under
        /// German settings.
        /// </summary>
        public bool TryParseValue(object value, string format, out object result)
        {
            if (value != null)
            {
                if (value is string)
                {
                    result = (string)value;
                    return true;
                }
                else
                {
                    result = string.Format("{0}", value);
                    return true;
                }
            }

            result = string.Empty;
            return true;
        }

        public Type GetValueType() => typeof(string);
    }
}
