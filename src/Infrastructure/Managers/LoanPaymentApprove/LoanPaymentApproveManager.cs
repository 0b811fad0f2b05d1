/*
 * Implements the approval calls over the injected HttpClient. Each method builds its route from
 * LoanPaymentRequestEndpoints, sends one request and passes the response to the ToResult
 * extension, which gives the IResult the caller receives. The methods share nothing except the
 * client, so their order is up to the caller.
 */
using SelviNex.Application.Responses.Installments;
using SelviNex.Application.Responses.LoanPaymentRequest;
using SelviNex.Application.Responses.Priority;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.LoanPaymentApprove
{
    public class LoanPaymentApproveManager : ILoanPaymentApproveManager
    {
        /// <summary>
        /// This is the HttpClient that Program registers as scoped, with Main setting its base
        /// address to the host address. The DI container owns it and builds it from the factory
        /// given to AddClientServices.
        /// </summary>
        private readonly HttpClient _httpClient;

        public LoanPaymentApproveManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// The only read that takes no ID, so the priority list always comes from one fixed route.
        /// </summary>
        public async Task<IResult<List<PriorityResponseModel>>> GetPriority()
        {
            var response = await _httpClient.GetAsync(LoanPaymentRequestEndpoints.Priority);
            return await response.ToResult<List<PriorityResponseModel>>();
        }

        public async Task<IResult<List<PaymentDetailsResponse>>> GetPaymentDetails(string id)
        {
            var response = await _httpClient.GetAsync(LoanPaymentRequestEndpoints.PaymentDetails(id));
            return await response.ToResult<List<PaymentDetailsResponse>>();
        }

        public async Task<IResult<List<PaymentFromSavingResponseModel>>> GetAmountFromSaving(string id)
        {
            var response = await _httpClient.GetAsync(LoanPaymentRequestEndpoints.AmountFromSaving(id));
            return await response.ToResult<List<PaymentFromSavingResponseModel>>();
        }

        public async Task<IResult<List<LoanBankingResponse>>> GetLoanBanking(string id)
        {
            var response = await _httpClient.GetAsync(LoanPaymentRequestEndpoints.LoanBanking(id));
            return await response.ToResult<List<LoanBankingResponse>>();
        }

        public async Task<IResult<List<CurrentInstallmentList>>> GetSelectedCurrentInstallment(string id)
        {
            var response = await _httpClient.GetAsync(LoanPaymentRequestEndpoints.SelectedCurrentInstallment(id));
            return await response.ToResult<List<CurrentInstallmentList>>();
        }

        public async Task<IResult> ApproveAsync(string id)
        {
            // A POST with no body: the ID travels only in the route, and the untyped ToResult
            // returns no payload.
            var response = await _httpClient.PostAsync(LoanPaymentRequestEndpoints.Approve(id), null);
            return await response.ToResult();
        }
    }
}
