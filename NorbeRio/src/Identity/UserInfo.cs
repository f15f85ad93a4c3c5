/*
 * Describes a user: authentication state, display name, roles and areas as string arrays, and
 * language. It also flags maintenance mode, a required password change, a stored email or mobile
 * number, and the offer module.
 */
namespace NorbeRio.Identity
{
    public class UserInfo
    {
        public bool IsAuthenticated { get; set; }

        public string DisplayName { get; set; }

        public string[] Roles { get; set; }

        public string[] Areas { get; set; }

        public string Language { get; set; }

        public bool IsMaintenanceMode { get; set; }

        public bool MustChangePassword { get; set; }

        public bool HasEmail { get; set; }

        public bool HasMobile { get; set; }

        public bool HasOfferModule { get; set; }
    }
}
