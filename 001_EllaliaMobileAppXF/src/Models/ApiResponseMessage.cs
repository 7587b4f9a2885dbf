/*
 * Response envelopes. ResponseParent carries an authorization flag and error text, and the generic
 * form adds typed Content plus a constructor that sets all three.
 */
namespace Ellalia.Mobile.AppXF.Models
{
    public class ResponseParent
    {
        public bool IsAuthorized { get; set; }

        /// <summary>
        /// Derived and never stored: a null, empty or whitespace-only ErrorMessage counts as
        /// success.
        /// </summary>
        public bool IsSuccess => string.IsNullOrWhiteSpace(ErrorMessage);

        public string ErrorMessage { get; set; }
    }

    public class ApiResponseMessage : ResponseParent
    {

    }

    public class ApiResponseMessage<T> : ResponseParent
    {
        public ApiResponseMessage() { }

        public ApiResponseMessage(T content, string errorMessage, bool isAuthorized)
        {
            Content = content;
            ErrorMessage = errorMessage;
            IsAuthorized = isAuthorized;
        }

        public T Content { get; set; }
    }
}
