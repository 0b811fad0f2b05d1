/*
 * Declares the calls behind approving a loan payment: a priority list, four lists fetched by a
 * string ID, and an approval posted for that ID, each answered as an IResult.
 */
using SelviNex.Application.Responses.Installments;
using SelviNex.Application.Responses.LoanPaymentRequest;
using SelviNex.Application.Responses.Priority;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.LoanPaymentApprove
{
    public interface ILoanPaymentApproveManager
    {
        Task<IResult<List<PriorityResponseModel>>> GetPriority();

        Task<IResult<List<PaymentDetailsResponse>>> GetPaymentDetails(string id);

        Task<IResult<List<PaymentFromSavingResponseModel>>> GetAmountFromSaving(string id);

        Task<IResult<List<LoanBankingResponse>>> GetLoanBanking(string id);

        Task<IResult<List<CurrentInstallmentList>>> GetSelectedCurrentInstallment(string id);

        /// <summary>
        /// Returns the non-generic IResult, so the caller gets only the outcome and no payload.
        /// </summary>
        Task<IResult> ApproveAsync(string id);
    }
}
