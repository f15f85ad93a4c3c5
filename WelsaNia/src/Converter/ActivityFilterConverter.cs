/*
 * Decides whether an activity passes the dashboard's text filter, for use in a binding that shows
 * or hides it. Any value that is not an activity passes, and so does every activity while the
 * filter is empty.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class ActivityFilterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var activity = value as NorbeRio.Activity;
            if (activity != null)
            {
                var filter = ViewModel.ViewModelLocator.Current.DashboardView.ActivityFilter;
                if (!String.IsNullOrEmpty(filter))
                {
                    filter = filter.ToLower();
                }
                else
                {
                    return true;
                }

                // The match is a case-insensitive substring test on Title or Subtitle. For
                // example, the filter "Ab" is lowered to "ab" and matches a subtitle "Tabelle".
                if (activity.Title.ToLower().Contains(filter) || activity.Subtitle.ToLower().Contains(filter))
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
