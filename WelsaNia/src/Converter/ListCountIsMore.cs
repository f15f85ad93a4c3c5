/*
 * Returns true when the size of the bound value is strictly greater than the number given as the
 * binding parameter. The size is read from an int, a double rounded to int, or a collection count.
 * The parameter may be an int or a numeric string. A missing threshold, a threshold of -1, or a
 * null value returns false. Values of unmatched types count as 0, so they are never more than a
 * non-negative threshold.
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
    public class ListCountIsMore : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var count = 0;

            // -1 doubles as "no threshold", which also makes a literal -1 parameter return false
            // instead of testing count > -1.
            var number = -1;
            if (parameter != null)
            {
                if (parameter is string)
                {
                    // A non-numeric string parameter throws FormatException from int.Parse instead
                    // of returning false.
                    number = int.Parse((string)parameter);
                }
                else if (parameter is int)
                {
                    number = (int)parameter;
                }
            }
            if (number == -1)
            {
                return false;
            }

            if (value == null)
            {
                return false;
            }
            if (value is int)
            {
                count = (int)value;
            }
            else if (value is double)
            {
                // Doubles are rounded with banker's rounding, for example 4.5 gives 4 and 5.5
                // gives 6, before comparing.
                count = System.Convert.ToInt32((double)value);
            }
            else if (value is ICollection)
            {
                // Arrays, lists, dictionaries and observable collections of any element type match
                // the non-generic ICollection here.
                count = (value as ICollection).Count;
            }
            else if (value is List<object>)
            {
                count = (value as List<object>).Count;
            }
            else if (value is Dictionary<object, object>)
            {
                count = (value as Dictionary<object, object>).Count;
            }
            else if (value is ObservableCollection<object>)
            {
                count = (value as ObservableCollection<object>).Count;
            }
            else if (value is IEnumerable<object>)
            {
                // Reached for lazy sequences of reference types such as LINQ query results.
                // Count() walks the whole sequence each time the binding updates.
                count = (value as IEnumerable<object>).Count();
            }
            // Example: 4 items with parameter 3 gives 4 > 3, which is true. With parameter 4 it
            // gives false.
            return count > number;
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
