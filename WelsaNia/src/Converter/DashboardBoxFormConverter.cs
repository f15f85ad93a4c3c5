/*
 * Supplies a dashboard form box's look to XAML bindings, where the converter parameter picks the
 * background colour, header colour or icon image of a DashboardForm. Style values go through
 * GetDashboardStyleColor, which reads most colours as hex strings from the shared constants and
 * uses fixed black, white or transparent for the rest. Icons come from ImageSourceManager by name.
 * Input that is not a form, or an unknown parameter, gives transparent for Color targets and null
 * otherwise. Conversion back is not supported.
 */
using System;
using System.Globalization;
using WelsaNia.Resources;
using WelsaNia.Tools;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class DashboardBoxFormConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null &&
                value is NorbeRio.DashboardForm)
            {
                var form = value as NorbeRio.DashboardForm;

                switch (parameter as string)
                {
                    case "BackgroundStyle":
                        return GetDashboardStyleColor(form.BackgroundStyle);
                    case "HeaderStyle":
                        return GetDashboardStyleColor(form.HeaderStyle);
                    case "Icon":
                        // The icon result is whatever ImageSourceManager returns for the form's
                        // icon name, whatever the target type is.
                        return ImageSourceManager.Current.FromIconName(form.Icon);
                }
            }

            // Reached by non-form values and by unknown parameters. A Color binding gets
            // transparent rather than null here; for example, parameter "Footer" on a form with a
            // Color target gives transparent.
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

        /// <summary>
        /// Maps one DashboardStyle to a Color. Dark and Light are plain black and white, while
        /// DarkColor and LightColor read the themed hex values. Any value not listed, including an
        /// int cast outside the enum's members, becomes transparent.
        /// </summary>
        private Color GetDashboardStyleColor(NorbeRio.DashboardForm.DashboardStyle dashboardStyle)
        {
            switch (dashboardStyle)
            {
                case NorbeRio.DashboardForm.DashboardStyle.Primary:
                    return Color.FromHex(Constants.Current.PrimaryColor);
                case NorbeRio.DashboardForm.DashboardStyle.Secondary:
                    return Color.FromHex(Constants.Current.SecondaryColor);
                case NorbeRio.DashboardForm.DashboardStyle.Tertiary:
                    return Color.FromHex(Constants.Current.TertiaryColor);
                case NorbeRio.DashboardForm.DashboardStyle.Info:
                    return Color.FromHex(Constants.Current.InfoColor);
                case NorbeRio.DashboardForm.DashboardStyle.Warning:
                    return Color.FromHex(Constants.Current.WarningColor);
                case NorbeRio.DashboardForm.DashboardStyle.Success:
                    return Color.FromHex(Constants.Current.SuccessColor);
                case NorbeRio.DashboardForm.DashboardStyle.Error:
                    return Color.FromHex(Constants.Current.ErrorColor);
                case NorbeRio.DashboardForm.DashboardStyle.Dark:
                    return Color.Black;
                case NorbeRio.DashboardForm.DashboardStyle.Light:
                    return Color.White;
                case NorbeRio.DashboardForm.DashboardStyle.LightColor:
                    return Color.FromHex(Constants.Current.LightColor);
                case NorbeRio.DashboardForm.DashboardStyle.DarkColor:
                    return Color.FromHex(Constants.Current.DarkColor);
                default:
                    return Color.Transparent;
            }
        }
    }
}
