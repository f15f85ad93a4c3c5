/*
 * Returns false when the bound value is null or an empty collection, and true otherwise. So it
 * yields true exactly when there is something to show. Values that are not collections, such as a
 * number or a string, return true. Size is read from ICollection.Count or by enumerating an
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
    public class ListIsEmptyBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }
            // Arrays, List<T>, dictionaries and observable collections of any element type are
            // handled by this non-generic check.
            if (value is ICollection && (value as ICollection).Count == 0)
            {
                return false;
            }
            else if (value is List<object> && (value as List<object>).Count == 0)
            {
                return false;
            }
            else if (value is Dictionary<object, object> && (value as Dictionary<object, object>).Count == 0)
            {
                return false;
            }
            else if (value is ObservableCollection<object> && (value as ObservableCollection<object>).Count == 0)
            {
                return false;
            }
            else if (value is IEnumerable<object> && (value as IEnumerable<object>).Count() == 0)
            {
                // Lazy sequences of reference types are enumerated by Count() on every evaluation.
                // A string is IEnumerable<char>, not IEnumerable<object>, so an empty string still
                // returns true.
                return false;
            }
            return true;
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
