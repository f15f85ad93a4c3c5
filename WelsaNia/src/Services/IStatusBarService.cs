/*
 * Declares setting the status bar colour and choosing light or dark text.
 */
namespace WelsaNia.Services
{
    public interface IStatusBarService
    {
        void SetStatusBarColor(Xamarin.Forms.Color color);

        void SetStatusBarTextStyle(bool light);
    }
}
