/*
 * Supplies the selected or unselected colours for a toggle button in a multi-binding, reading hex
 * colours from Constants.Current.
 */
using System;
using System.Globalization;
using WelsaNia.Resources;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    /// <summary>
    /// Colours a toggle button from two bound values: values[0] and values[1] are compared with
    /// object.Equals, and parameter selects "BackgroundColor" or "TextColor".
    /// </summary>
    public class ToggleButtonConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any count other than two values, or a parameter that is not a string, yields null.
            if (values.Length == 2 && parameter is string parameterKey)
            {
                var boolean = values[0];
                var outInt = values[1];

                // If either value is null, the equality test is skipped and the unselected colours
                // below are returned.
                if (boolean != null && outInt != null)
                    switch (parameterKey)
                    {
                        case "BackgroundColor":
                            // Equal values mean selected and give the dark background. The static
                            // Equals on boxed values also needs the same type, so 1 and 1L differ.
                            return Equals(boolean, outInt) ? Color.FromHex(Constants.Current.DarkColor) : Color.FromHex(Constants.Current.BackgroundColor);
                        case "TextColor":
                            return Equals(boolean, outInt) ? Color.FromHex(Constants.Current.TextColorLight) : Color.FromHex(Constants.Current.TextColorDark);
                        default:
                            break;
                    }

                switch (parameterKey)
                {
                    case "BackgroundColor":
                        return Color.FromHex(Constants.Current.BackgroundColor);
                    case "TextColor":
                        return Color.FromHex(Constants.Current.TextColorDark);
                    // An unrecognised parameter key falls through to null.
                    default:
                        break;
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
