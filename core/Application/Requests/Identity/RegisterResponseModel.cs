/*
 * Wraps a single message string returned after registration.
 */
namespace SelviNex.Application.Requests.Identity
{
    public class RegisterResponseModel
    {
        public string Message { get; set; }
    }
}
