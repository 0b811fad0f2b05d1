/*
 * Declares an empty request type that carries no fields.
 */
namespace SelviNex.Application.Requests.LoanPaymentApproveModel
{
    public class LoanPaymentApproveRequestModel
    {
    }
}
