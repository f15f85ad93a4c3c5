using WelsaNia.Services;
using WelsaNia.ViewModels.Main;
using WelsaNia.ViewModels.Main.BusinessCase;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessCasePage : BaseContentPage
    {
    }
}
