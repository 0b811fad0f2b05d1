/*
 * Declares an empty request type that carries no fields.
 */
namespace SelviNex.Application.Requests.LoanRequestModel
{
    public class LoanRequestModel
    {
    }
}
