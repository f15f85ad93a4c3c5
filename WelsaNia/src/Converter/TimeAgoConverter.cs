/*
 * Turns a bound DateTime into a localized "time ago" phrase, with each text looked up by key
 * through StringLocator.Current.T. The size of the gap to DateTime.Now picks a band, checked from
 * smallest to largest, and the number shown comes from that band's TimeSpan component.
 */
using System;
using System.Globalization;
using WelsaNia.Locales;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class TimeAgoConverter : IValueConverter
    {
        private const int SECOND = 1;
        private const int MINUTE = 60;
        private const int HOUR = 60 * 60;
        private const int DAY = 24 * 60 * 60;
        /// <summary>
        /// A month counts as 30 days, so the month band ends at 12 * MONTH = 360 days, not 365.
        /// </summary>
        private const int MONTH = 30 * 24 * 60 * 60;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value == null) || !(value is DateTime))
            {
                return string.Empty;
            }

            DateTime date = (DateTime)value;

            var ts = new TimeSpan(DateTime.Now.Ticks - date.Ticks);
            // A future date gives a negative span. Delta drops the sign to choose the band, and
            // some bands then return the sometime text when a component is negative.
            double delta = Math.Abs(ts.TotalSeconds);

            string sometime = StringLocator.Current.T("Andere.Mobile.TimeAgo.Sometime");

            if (delta < 1 * MINUTE)
            {
                if (ts.Seconds < 0)
                    return sometime;

                // The seconds component is truncated, so half a second ago formats 0 with the
                // plural key.
                return ts.Seconds == 1 ? StringLocator.Current.T("Andere.Mobile.TimeAgo.Second") : string.Format(StringLocator.Current.T("Andere.Mobile.TimeAgo.Seconds"), ts.Seconds);
            }

            if (delta < 2 * MINUTE)
            {
                return StringLocator.Current.T("Andere.Mobile.TimeAgo.Minute");
            }

            if (delta < 45 * MINUTE)
            {
                if (ts.Seconds < 0)
                    return sometime;

                return string.Format(StringLocator.Current.T("Andere.Mobile.TimeAgo.Minutes"), ts.Minutes);
            }

            // The bound is inclusive: 50 minutes ago (3000 s) and exactly 90 minutes both read as
            // one hour.
            if (delta <= 90 * MINUTE)
            {
                return StringLocator.Current.T("Andere.Mobile.TimeAgo.Hour");
            }

            if (delta < 24 * HOUR)
            {
                if (ts.Hours < 0)
                    return sometime;

                return ts.Hours == 1 ? StringLocator.Current.T("Andere.Mobile.TimeAgo.Hour") : string.Format(StringLocator.Current.T("Andere.Mobile.TimeAgo.Hours"), ts.Hours);
            }

            if (delta < 48 * HOUR)
            {
                // Between 24 and 48 hours the phrase includes the date in the current culture's
                // short time pattern ("t").
                return string.Format(StringLocator.Current.T("Andere.Mobile.TimeAgo.Yesterday"), date.ToString("t"));
            }

            if (delta < 30 * DAY)
            {
                return ts.Days == 1 ? StringLocator.Current.T("Andere.Mobile.TimeAgo.Day") : string.Format(StringLocator.Current.T("Andere.Mobile.TimeAgo.Days"), ts.Days);
            }

            if (delta < 12 * MONTH)
            {
                // Example: 100 days gives floor(100 / 30) = 3 months, while 45 days gives 1, which
                // takes the singular key.
                int months = (int)Math.Floor((double)ts.Days / 30);
                return months <= 1 ? StringLocator.Current.T("Andere.Mobile.TimeAgo.Month") : string.Format(StringLocator.Current.T("Andere.Mobile.TimeAgo.Months"), months);
            }
            else
            {
                // From 360 days on, years count in 365-day units, so 400 days gives 1 (singular)
                // and 800 days gives 2.
                int years = (int)Math.Floor((double)ts.Days / 365);
                return years <= 1 ? StringLocator.Current.T("Andere.Mobile.TimeAgo.Year") : string.Format(StringLocator.Current.T("Andere.Mobile.TimeAgo.Years"), years);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
