/*
 * Tells a binding, as a bool, whether the current dashboard view equals the view named by the
 * converter parameter. The value may be a DashboardViews enum or an int, and anything else counts
 * as the Dashboard view.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class DashboardViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dashboardView = ViewModel.DashboardViewModel.DashboardViews.Dashboard;

            if (value is ViewModel.DashboardViewModel.DashboardViews)
            {
                dashboardView = (ViewModel.DashboardViewModel.DashboardViews)value;
            }
            else if (value is int)
            {
                dashboardView = (ViewModel.DashboardViewModel.DashboardViews)(int)value;
            }

            if (parameter != null)
            {
                // The parameter may name the view by number or by name. With the Dashboard view
                // selected, both "Dashboard" and its integer value as text match, while a null
                // parameter gives false.
                if (String.Format("{0}", (int)dashboardView) == String.Format("{0}", parameter) ||
                    String.Format("{0}", dashboardView) == String.Format("{0}", parameter))
                {
                    return true;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
