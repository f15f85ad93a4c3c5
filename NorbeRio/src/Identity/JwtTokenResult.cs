/*
 * Holds an access token and a refresh token as plain strings.
 */
namespace NorbeRio.Identity
{
    public class JwtTokenResult
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
