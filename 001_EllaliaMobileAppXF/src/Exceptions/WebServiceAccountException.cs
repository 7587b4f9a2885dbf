using System;
using Ellalia.Mobile.AppXF.Enums;

namespace Ellalia.Mobile.AppXF.Exceptions
{
    /// <summary>
    /// The server knows the sign-in but the account cannot be used.
    /// </summary>
    public class WebServiceAccountException : Exception
    {
        public WebServiceAccountException(string message, AccountStatus status) : base(message)
        {
            Status = status;
        }

        public AccountStatus Status { get; }
    }
}
