/*
 * Wraps the installment endpoints: the two queries read JSON into Result wrappers, while the two
 * exports return the response body as a plain string for the caller to handle.
 */
using SelviNex.Application.Responses.Installments;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Installments
{
    public class InstallmentManager : IInstallmentManager
    {
        private readonly HttpClient _httpClient;

        public InstallmentManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<CurrentInstallmentResponse>> GetCurrentInstallment(string memberId, string date, string branchId)
        {
            // Arguments here run member, date, branch, while the next-installment calls take
            // branch, member, date; each method passes them on in its own order.
            var response = await _httpClient.GetAsync(InstallmentEndpoints.CurrentInstallment(memberId, date, branchId));
            return await response.ToResult<CurrentInstallmentResponse>();
        }

        public async Task<string> ExportCurrentInstallmentToExcelAsync(string memberId, string date, string branchId)
        {
            var response = await _httpClient.GetAsync(InstallmentEndpoints.ExportCurrentInstallment(memberId, date, branchId));
            // The body comes back as text whatever the status code, unlike GetStringAsync in
            // LoanListManager, which throws HttpRequestException on an unsuccessful status.
            return await response.Content.ReadAsStringAsync();
        }

        public async Task<IResult<List<NextInstallmentResponse>>> GetNextInstallment(string branchId, string memberId, string date)
        {
            var response = await _httpClient.GetAsync(InstallmentEndpoints.NextInstallment(branchId, memberId, date));
            return await response.ToResult<List<NextInstallmentResponse>>();
        }

        public async Task<string> ExportToExcelAsync(string branchId, string memberId, string date)
        {
            var response = await _httpClient.GetAsync(InstallmentEndpoints.ExportNextInstallment(branchId, memberId, date));
            return await response.Content.ReadAsStringAsync();
        }
    }
}
