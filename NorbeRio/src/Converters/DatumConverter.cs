/*
 * Converts between DateTime values and day-first date text. ToDisplayValue formats a DateTime with
 * the given or default pattern. TryParseValue accepts a DateTime, null, empty text or a date
 * string. For a string it inserts dots into digit-only input, then tries the exact pattern before
 * culture-aware parsing. Both methods replace a null or empty format with DefaultFormat, and
 * TryParseValue treats null and empty text as a successful null result.
 */
using System;
using System.Globalization;

namespace NorbeRio.Converters
{
    public class DatumConverter : IValueConverter
    {
        public const string DefaultFormat = "dd.MM.yyyy";

        /// <summary>
        /// Whitespace is tolerated anywhere, input without a time zone is taken as local time, and
        /// time-only input gets the date 0001-01-01 instead of today.
        /// </summary>
        public const DateTimeStyles DefaultDateTimeStyles = DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AssumeLocal;

        public string GetDefaultFormat()
        {
            return DefaultFormat;
        }

        public Type GetValueType()
        {
            return typeof(DateTime);
        }

        public string ToDisplayValue(object value, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = DefaultFormat;
            }

            if (value is DateTime)
            {
                return ((DateTime)value).ToString(format);
            }

            // Anything that is not a DateTime, null included, is shown as empty text.
            return string.Empty;
        }

        public bool TryParseValue(object value, string format, out object result)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = DefaultFormat;
            }

            if (value != null)
            {
                if (value is DateTime)
                {
                    result = (DateTime)value;

                    return true;
                }

                if (value is string temp)
                {
                    if (!string.IsNullOrEmpty(temp))
                    {
                        // Digit-only input gets dots after two and five characters: 01022023
                        // becomes 01.02.2023, while 0102 becomes only 01.02 because it is too
                        // short for the second dot.
                        if (temp.IndexOf(".") < 0)
                        {
                            if (temp.Length > 2)
                            {
                                temp = temp.Insert(2, ".");

                                if (temp.Length > 5)
                                {
                                    temp = temp.Insert(5, ".");
                                }
                            }
                        }

                        // Drops a single trailing dot, so 01.02. is parsed as 01.02.
                        if (temp.EndsWith("."))
                        {
                            temp = temp.Remove(temp.Length - 1, 1);
                        }

                        DateTime et;
                        // The format is tried first, so a month-first culture cannot swap day and
                        // month; culture-aware parsing applies only when it fails.
                        if (!string.IsNullOrEmpty(format) && DateTime.TryParseExact(temp, format, CultureInfo.CurrentCulture, DefaultDateTimeStyles, out et))
                        {
                            result = et;

                            return true;
                        }

                        DateTime dt;
                        // This culture-aware fallback may accept input the exact pattern rejects,
                        // such as 01.02 without a year, and how it reads that input depends on the
                        // current culture.
                        if (DateTime.TryParse(temp, CultureInfo.CurrentCulture, DefaultDateTimeStyles, out dt))
                        {
                            result = dt;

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
            else
            {
                result = null;

                return true;
            }

            // Reached for text that neither parse accepts and for values of any type other than
            // string or DateTime.
            result = null;

            return false;
        }
    }
}
