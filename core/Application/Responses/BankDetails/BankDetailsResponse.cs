/*
 * Declares an empty response type that carries no fields.
 */
namespace SelviNex.Application.Responses.BankDetails
{
    public class BankDetailsResponse
    {
    }
}
