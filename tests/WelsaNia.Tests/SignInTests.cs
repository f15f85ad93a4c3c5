using Xamarin.Forms.RootCheck;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// Jobs 1, 2 and 6: the start checks offer the portal's news (or stop at a maintenance or on a
    /// rooted phone), the web sign-in reaches the main page with the dashboard's employment, and a
    /// wrong password keeps the sign-in form.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void StartShowsNewsAndSignInReachesTheDashboard()
        {
            using var user = new AppUser();
            user.WaitFor("Neuigkeiten");

            var main = user.SignIn();
            Assert.Contains("Übersicht *", main);
            Assert.Contains("Muster AG", user.WaitFor("Muster AG"));
        }

        [Fact]
        public void WrongPasswordShowsTheFormWithItsError()
        {
            using var user = new AppUser();

            var form = user.SignIn("falsch");
            Assert.Contains("=== LoginPage", form);
            Assert.Contains("Benutzername oder Kennwort ist falsch.", form);
        }

        [Fact]
        public void AMaintenanceStopsTheStartBeforeSignIn()
        {
            using var user = new AppUser(seed => seed["MaintenanceWindow"]["Enabled"] = true);

            var page = user.WaitFor("Das Portal wird zurzeit gewartet.");
            Assert.Contains("=== ExceptionPage", page);
            Assert.Contains("Schliessen", page);
        }

        [Fact]
        public void ARootedPhoneIsNotSupported()
        {
            RootCheck.Current.IsRooted = true;
            try
            {
                using var user = new AppUser();
                Assert.Contains("Die App kann auf einem gerooteten Gerät nicht verwendet werden.", user.WaitFor("Gerät nicht unterstützt"));
            }
            finally
            {
                RootCheck.Current.IsRooted = false;
            }
        }
    }
}
