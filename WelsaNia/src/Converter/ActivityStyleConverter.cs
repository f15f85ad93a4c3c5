/*
 * Maps an activity's business-case status to a colour for XAML bindings, and the converter
 * parameter chooses the output. "HasStatusColor" yields a bool saying whether a status exists.
 * "StatusColor" yields a Color read as hex from the shared constants. Any other or empty parameter
 * yields null. Conversion back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class ActivityStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var activity = value as NorbeRio.Activity;
            string param = parameter as string;
            if (!String.IsNullOrEmpty(param))
            {
                switch (param)
                {
                    case "HasStatusColor":
                        // This is also false for a value that is not an activity, because the
                        // as-cast above leaves it null.
                        return activity != null && activity.BusinessCaseStatus != null;

                    case "StatusColor":
                        if (activity != null && activity.BusinessCaseStatus != null)
                        {
                            switch (activity.BusinessCaseStatus.Value)
                            {
                                case NorbeRio.BusinessCase.BusinessCaseStatus.New:
                                    return Color.FromHex(Resources.Constants.Current.WarningColor);
                                case NorbeRio.BusinessCase.BusinessCaseStatus.Offered:
                                    return Color.FromHex(Resources.Constants.Current.InfoColor);
                                case NorbeRio.BusinessCase.BusinessCaseStatus.Canceled:
                                case NorbeRio.BusinessCase.BusinessCaseStatus.NotWon:
                                    return Color.FromHex(Resources.Constants.Current.ErrorColor);
                                case NorbeRio.BusinessCase.BusinessCaseStatus.Working:
                                case NorbeRio.BusinessCase.BusinessCaseStatus.Won:
                                    return Color.FromHex(Resources.Constants.Current.SuccessColor);
                            }
                        }

                        // Reached for a missing activity or status, and for any status value that
                        // the inner switch does not list.
                        return Color.FromHex(Resources.Constants.Current.TextColorDark);
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
