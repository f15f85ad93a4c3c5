using Microsoft.AppCenter.Analytics;
using WelsaNia.ViewModels.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessCasePage : BaseContentPage
    {
    }
}
