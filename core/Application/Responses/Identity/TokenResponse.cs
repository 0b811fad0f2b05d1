/*
 * Wraps the issued token string.
 */
namespace SelviNex.Application.Responses.Identity
{
    public class TokenResponse
    {
        public string Token { get; set; }
    }
}
