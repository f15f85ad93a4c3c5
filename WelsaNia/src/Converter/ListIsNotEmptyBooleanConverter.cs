/*
 * Returns true when the bound value is null or an empty collection, and false when it holds at
 * least one item or is not a collection at all. It is the exact inverse of
 * ListIsEmptyBooleanConverter, using the same checks on ICollection.Count and on enumerating an
 * IEnumerable<object>. ConvertBack returns the value unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class ListIsNotEmptyBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return true;
            }
            // The non-generic ICollection check already covers arrays, List<T>, dictionaries and
            // ObservableCollection<T> of any element type.
            if (value is ICollection && (value as ICollection).Count == 0)
            {
                return true;
            }
            else if (value is List<object> && (value as List<object>).Count == 0)
            {
                return true;
            }
            else if (value is Dictionary<object, object> && (value as Dictionary<object, object>).Count == 0)
            {
                return true;
            }
            else if (value is ObservableCollection<object> && (value as ObservableCollection<object>).Count == 0)
            {
                return true;
            }
            else if (value is IEnumerable<object> && (value as IEnumerable<object>).Count() == 0)
            {
                // Count() enumerates lazy sequences of reference types. Value-type sequences and
                // plain objects fall through to false.
                return true;
            }
            return false;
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
