/*
 * Holds a user's id, email, mobile number and password as settable properties.
 */
using System;

namespace NorbeRio.Admin
{
    public class User
    {
        public Guid UserId { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public string Password { get; set; }
    }
}
