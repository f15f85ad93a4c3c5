/*
 * Colors a tab label from a bool selection flag, using the named colors "TabSelectedTextColor" and
 * "TabTextColor" from the resources. Only a boxed true selects the highlighted color. False, null
 * and any non-bool value get the default color. Both colors are resolved on every call, before the
 * try block.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class SelectedTabColorConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // These lookups run outside the try, so a failure while resolving a resource color is
            // not turned into the default color.
            Color defaultColor = Resources.Constants.GetColorFromResource("TabTextColor");
            Color selectedColor = Resources.Constants.GetColorFromResource("TabSelectedTextColor");
            try
            {
                if (value is bool)
                {
                    bool _value = (bool)value;

                    if (_value)
                        return selectedColor;
                    else
                        return defaultColor;
                }
                else
                    return defaultColor;
            }
            catch
            {
                return defaultColor;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
