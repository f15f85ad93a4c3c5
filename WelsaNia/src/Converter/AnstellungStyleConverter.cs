/*
 * Styles an entry as selected when the bound int equals the AnstID of the dashboard's current
 * Anstellung. Parameter "Color" gives the primary colour or transparent, and "TextColor" gives the
 * light or dark text colour.
 */
using System;
using System.Globalization;
using WelsaNia.Resources;
using WelsaNia.ViewModel;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class AnstellungStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int, or this cast throws.
            var isSelected = (int)value == ViewModelLocator.Current.DashboardView.Anstellung.AnstID;

            switch (parameter as string)
            {
                case "Color":
                    return isSelected ? Color.FromHex(Constants.Current.PrimaryColor) : Color.Transparent;
                case "TextColor":
                    return isSelected ? Color.FromHex(Constants.Current.TextColorLight) : Color.FromHex(Constants.Current.TextColorDark);
            }

            // Unknown parameters give transparent when a Color is wanted, and null otherwise.
            if (targetType == typeof(Color))
            {
                return Color.Transparent;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
