// Stand-in for the root-detection plugin that WelcomePage calls
// (Xamarin.Forms.RootCheck.RootCheck.Current.IsDeviceRooted()): it reports the state of the
// device stand-in's phone, which is not rooted unless the device stand-in, or the environment
// (PHONE_ROOTED=true), says so.
namespace Xamarin.Forms.RootCheck
{
    public class RootCheck
    {
        public static RootCheck Current { get; } = new RootCheck();

        /// <summary>Whether the phone is rooted: $PHONE_ROOTED is true; the device stand-in may set it.</summary>
        public bool IsRooted { get; set; } = string.Equals(System.Environment.GetEnvironmentVariable("PHONE_ROOTED"), "true", System.StringComparison.OrdinalIgnoreCase);

        public bool IsDeviceRooted() => IsRooted;
    }
}
