using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NorbeRio;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class DashboardFormConverter : IValueConverter
    {
        /// <summary>
        /// With the parameter "GroupByButtonTitle", groups the child forms by ButtonTitle, in the
        /// order the titles first appear: one button per title, whose Key is the title. Any other
        /// parameter, or a value that is no form list, passes the value through.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<DashboardForm> forms && parameter as string == "GroupByButtonTitle")
            {
                return forms.GroupBy(x => x.ButtonTitle).ToList();
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
