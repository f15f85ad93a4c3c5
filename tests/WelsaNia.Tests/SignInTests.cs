using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// Jobs 1, 2 and 6: the start checks offer the portal's news, the web sign-in reaches the main
    /// page with the dashboard's employment, and a wrong password keeps the sign-in form.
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
    }
}
