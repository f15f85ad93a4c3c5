/*
 * Builds an absolute image URL for binding by prefixing a relative path from the server with the
 * configured base URL. On older server builds, the base URL's own path segment may already be at
 * the start of the relative path, so that segment is removed first to avoid sending it twice.
 * Null, empty and non-string values yield null. ConvertBack passes the value through unchanged,
 * and ProvideValue returns the same instance so it can be used directly as a XAML markup
 * extension.
 */
using System;
using System.Globalization;
using System.Net.Http;
using WelsaNia.Resources;
using WelsaNia.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Converter
{
    public class ImageWebResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (value is string url && !string.IsNullOrEmpty(url))
                {
                    // Strip the base path from the url for versions before 6.2.14192
                    if (!AppVersion.IsNewerSP6Version(AppVersion.SP6Versions.SP6_6_2_14192))
                    {
                        string suppress = new Uri(Constants.Current.BaseUrl).AbsolutePath ?? "";
                        suppress = suppress.Replace("/", "");

                        if (!string.IsNullOrEmpty(suppress) && url.StartsWith("/" + suppress))
                        {
                            url = url.Substring(("/" + suppress).Length);
                        }
                    }

                    // The result is a plain concatenation, so whether a slash separates the two
                    // parts depends on how BaseUrl ends and how url begins.
                    return Constants.Current.BaseUrl + url;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        private static readonly HttpClient _client = new HttpClient();
    }
}
