using System;

namespace WelsaNia.CustomExceptions
{
    /// <summary>
    /// A 400 reply; the body stays readable through BadRequest in whatever shape the caller
    /// expects (validation dictionary or on-change result).
    /// </summary>
    public class BadRequestException : Exception
    {
        public BadRequestException(BadRequestResponse badRequest)
        {
            this.BadRequest = badRequest;
        }

        public BadRequestResponse BadRequest { get; private set; }
    }
}
