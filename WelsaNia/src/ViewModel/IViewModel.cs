namespace WelsaNia.ViewModel
{
    /// <summary>
    /// Interface IViewModel
    /// </summary>
    public interface IViewModel
    {
        /// <summary>
        /// Releases what the view model holds when its view goes away.
        /// </summary>
        void CleanUp();
    }
}
