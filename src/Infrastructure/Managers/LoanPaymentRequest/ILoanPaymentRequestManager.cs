/*
 * Declares three calls: searching loan payment requests with a filter model, fetching more payment
 * details for one request by integer ID, and setting a request's status.
 */
using SelviNex.Application.Requests.LoanRequestModel;
using SelviNex.Application.Responses.LoanPaymentRequest;
using SelviNex.Application.Responses.MorePaymentDetailsResponseModel;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.LoanPaymentRequest
{
    public interface ILoanPaymentRequestManager
    {
        Task<IResult<List<LoanPaymentResponseModel>>> GetAllLoanPaymentRequest(LoanPaymentRequestModel request);

        Task<IResult<List<MorePaymentDetailsResponseModel>>> GetMorePayDetails(int loanReqId);

        Task<IResult> RejectLoanPaymentRequest(int id, int status);
    }
}
