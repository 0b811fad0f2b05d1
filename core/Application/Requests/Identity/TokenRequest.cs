/*
 * Holds the user name and password sent to request a token.
 */
namespace SelviNex.Application.Requests.Identity
{
    public class TokenRequest
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
