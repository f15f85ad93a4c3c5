/*
 * Reports a sign-in outcome as separate flags: success, SMS or TOTP second factor required, not
 * allowed, locked out or failed. It also carries an optional second-factor form, tokens and a
 * sign-in token URI. Nothing here keeps the flags exclusive.
 */
namespace NorbeRio.Identity
{
    public class SignInResult
    {
        public bool Success { get; set; }

        public bool TwoFactorRequiredSMS { get; set; }

        public bool TwoFactorRequiredTOTP { get; set; }
        
        public DataForm TwoFactorForm { get; set; }

        public bool NotAllowed { get; set; }

        public bool LockedOut { get; set; }

        public bool Failed { get; set; }

        public JwtTokenResult TokenResult { get; set; }

        public string SignInTokenUri { get; set; }
    }
}
