using NDS;
using WelsaNia.Constants;
using WelsaNia.Controls;
using WelsaNia.Dashboards;
using WelsaNia.Data;
using WelsaNia.Routes;
using WelsaNia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ContentView
    {
    }
}
