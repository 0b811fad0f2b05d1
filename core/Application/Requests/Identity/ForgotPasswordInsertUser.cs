/*
 * Carries a client id with a password and its confirmation. Nothing here checks that the two
 * match.
 */
namespace SelviNex.Application.Requests.Identity
{
    public class ForgotPasswordInsertUser
    {
        public string ClientId { get; set; }

        public string Password { get; set; }

        public string ConfirmPassword { get; set; }
    }
}
