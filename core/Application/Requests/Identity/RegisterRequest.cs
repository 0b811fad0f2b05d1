/*
 * Pairs a client id with a phone number for registration.
 */
namespace SelviNex.Application.Requests.Identity
{
    public class RegisterRequest
    {
        public string ClientId { get; set; }

        public string PhoneNumber { get; set; }
    }
}
