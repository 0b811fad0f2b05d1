/*
 * Sends the loan payment request calls through the injected HttpClient and turns each response
 * into an IResult with ToResult. The search posts its filter model as JSON. The details call is a
 * GET keyed by the integer ID. The status change is a PUT with no body whose route carries both
 * the ID and the status.
 */
using SelviNex.Application.Requests.LoanRequestModel;
using SelviNex.Application.Responses.LoanPaymentRequest;
using SelviNex.Application.Responses.MorePaymentDetailsResponseModel;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;
using System.Net.Http.Json;

namespace SelviNex.Client.Infrastructure.Managers.LoanPaymentRequest
{
    public class LoanPaymentRequestManager : ILoanPaymentRequestManager
    {
        private readonly HttpClient _httpClient;

        public LoanPaymentRequestManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<List<LoanPaymentResponseModel>>> GetAllLoanPaymentRequest(LoanPaymentRequestModel request)
        {
            // The filter goes in the JSON body of a POST, so PostAsJsonAsync serialises the whole
            // model.
            var response = await _httpClient.PostAsJsonAsync(LoanPaymentRequestEndpoints.Search, request);
            return await response.ToResult<List<LoanPaymentResponseModel>>();
        }

        public async Task<IResult<List<MorePaymentDetailsResponseModel>>> GetMorePayDetails(int loanReqId)
        {
            var response = await _httpClient.GetAsync(LoanPaymentRequestEndpoints.MorePayDetails(loanReqId));
            return await response.ToResult<List<MorePaymentDetailsResponseModel>>();
        }

        public async Task<IResult> RejectLoanPaymentRequest(int id, int status)
        {
            var response = await _httpClient.PutAsync(LoanPaymentRequestEndpoints.Status(id, status), null);
            return await response.ToResult();
        }
    }
}
