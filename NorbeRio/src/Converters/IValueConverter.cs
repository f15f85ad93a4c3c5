/*
 * Declares what each value converter supplies: a default format, a target type, display formatting
 * and parsing.
 */
using System;

namespace NorbeRio.Converters
{
    interface IValueConverter
    {
        string GetDefaultFormat();

        Type GetValueType();

        string ToDisplayValue(object value, string format);

        bool TryParseValue(object value, string format, out object result);
    }
}
