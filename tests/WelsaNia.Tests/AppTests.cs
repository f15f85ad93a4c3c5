/*
 * Tests App itself on the headless forms, without the Android head: the app is built on the main
 * thread and the test checks its first page and how it shows exceptions. Each test builds its own
 * App, and the constructor runs before each test and sets the data folder variable before
 * HeadlessForms.Init.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DeviceStandIn;
using WelsaNia.ViewModel;
using WelsaNia.Views.Pages.Shared;
using WelsaNia.Views.Shared;
using Xamarin.Forms;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// Shares its collection name with AndroidHeadTests, so these tests never run alongside that
    /// shared launch.
    /// </summary>
    [Collection(nameof(AppTests))]
    public class AppTests
    {
        public AppTests()
        {
            Environment.SetEnvironmentVariable("APP_DATA_DIRECTORY", Path.Combine(Path.GetTempPath(), "WelsaNia.Tests." + Guid.NewGuid().ToString("N")));
            HeadlessForms.Init();
        }

        private static Task<App> StartApp() => Device.InvokeOnMainThreadAsync(() => new App());

        [Fact]
        public async Task AppStartsOnTheWelcomePage()
        {
            var app = await StartApp();

            Assert.IsType<WelcomePage>(app.MainPage);
            Assert.Same(app, App.Current);
            Assert.NotNull(ViewModelLocator.Current.Notification);
        }

        [Fact]
        public async Task HandleExceptionShowsTheErrorPageOnce()
        {
            var app = await StartApp();

            // The second exception arrives while the first one's page is shown; a single modal
            // page holding "second" means the page is reused for the newer exception instead of
            // stacking a second one.
            await app.HandleException(new InvalidOperationException("first"));
            await app.HandleException(new InvalidOperationException("second"));

            var page = Assert.IsType<ExceptionPage>(Assert.Single(app.MainPage.Navigation.ModalStack));
            Assert.Equal("second", page.Exception.Message);
            Assert.Same(page, app.CurrentPage);

            // Pop removes that modal page, which leaves the modal stack empty.
            await app.Pop();
            Assert.Empty(app.MainPage.Navigation.ModalStack);
        }
    }
}
