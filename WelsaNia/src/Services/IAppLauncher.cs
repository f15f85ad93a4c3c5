using System;
using Xamarin.Essentials;

namespace WelsaNia.Services
{
    /// <summary>
    /// Opens a link outside the app through the platform.
    /// </summary>
    public interface IAppLauncher
    {
        /// <summary>
        /// Launches the specified uri.
        /// </summary>
        /// <param name="uri">The URI.</param>
        void Launch(Uri uri);

        /// <summary>
        /// Launches the specified URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        void Launch(string url);
    }
}
