/*
 * Declares a view model's title, back-button flag, and asynchronous back navigation, loading and
 * refreshing.
 */
using System.Threading.Tasks;

namespace WelsaNia.ViewModel
{
    public interface IContentViewModelBase
    {
        string Title { get; }

        bool NavigationBackButton { get; }

        Task GoBack();

        Task LoadData();

        Task RefreshData();
    }
}
