/*
 * Dispatches conversions by field value type. A static table maps each DataField.ValueType to one
 * shared converter instance, and every public method looks up that converter and forwards the call
 * to it. The numeric converters call back into IsNumericType to decide whether a value can go
 * through Convert.ChangeType.
 */
using System;
using System.Collections.Generic;

namespace NorbeRio.Converters
{
    public static class ValueConverter
    {
        /// <summary>
        /// Any value type with no entry here makes every lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<DataField.ValueType, IValueConverter> _valueConverters =
            new Dictionary<DataField.ValueType, IValueConverter>
            {
                { DataField.ValueType.Text, new TextConverter() },
                { DataField.ValueType.Integer, new IntegerConverter() },
                { DataField.ValueType.Double, new DoubleConverter() },
                { DataField.ValueType.Prozent, new ProzentConverter() },
                { DataField.ValueType.Datum, new DatumConverter() },
            };

        /// <summary>
        /// Classifies by type code, so bool, char, string and DateTime are not numeric. An enum
        /// reports its underlying type code and counts as numeric.
        /// </summary>
        internal static bool IsNumericType(Type type)
        {
            TypeCode typeCode = Type.GetTypeCode(type);

            switch (typeCode)
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
            }

            return false;
        }

        public static string ToDisplayValue(DataField.ValueType valueType, object value, string format)
        {
            return _valueConverters[valueType].ToDisplayValue(value, format);
        }

        /// <summary>
        /// Returns null both for a failed parse and for an empty string, which parses to null. Use
        /// CanParseValue to tell the two apart.
        /// </summary>
        public static object ToTypeValue(DataField.ValueType valueType, object value, string format)
        {
            if (_valueConverters[valueType].TryParseValue(value, format, out object result))
                return result;

            return null;
        }

        public static bool CanParseValue(DataField.ValueType valueType, object value, string format)
        {
            return _valueConverters[valueType].TryParseValue(value, format, out object _);
        }

        public static string GetDefaultFormat(DataField.ValueType valueType) => _valueConverters[valueType].GetDefaultFormat();

        public static Type GetValueType(DataField.ValueType valueType) => _valueConverters[valueType].GetValueType();
    }
}
