/*
 * Colors a tab label by comparing the string forms of the bound value and the parameter. A match
 * gives the dark theme color and anything else gives gray. Because the comparison uses ToString,
 * an enum value and its member name given as the XAML parameter match. A null value or parameter
 * makes ToString throw, and the catch turns that into the error color.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class SelectedLightTabColorConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string val1 = value.ToString();
                string val2 = parameter.ToString();

                // The comparison is ordinal and case-sensitive, so "Home" and "home" do not match.
                if (val1 == val2)
                    return Xamarin.Forms.Color.FromHex(WelsaNia.Resources.Constants.Current.DarkColor);
                else
                    return Xamarin.Forms.Color.Gray;
            }
            catch
            {
                return Xamarin.Forms.Color.FromHex(WelsaNia.Resources.Constants.Current.ErrorColor);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
