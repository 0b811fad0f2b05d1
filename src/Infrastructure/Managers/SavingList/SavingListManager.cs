/*
 * Reads saving account lists and account statements through the shared HttpClient. The list and
 * statement calls go through ToResult into an IResult. Each export takes the same arguments as its
 * read, calls its own route and returns the response body as text. Dates are passed on as the
 * strings the caller supplies, with no parsing here.
 */
using SelviNex.Application.Responses.SavingList;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.SavingList
{
    public class SavingListManager : ISavingListManager
    {
        private readonly HttpClient _httpClient;

        public SavingListManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<List<SavingListResponse>>> GetById(string memberId, string branchId)
        {
            var response = await _httpClient.GetAsync(SavingListEndpoints.GetById(memberId, branchId));
            return await response.ToResult<List<SavingListResponse>>();
        }

        /// <summary>The .xlsx of the member's accounts as base64 text.</summary>
        public async Task<string> ExportToExcelAsync(string memberId, string branchId)
        {
            var response = await _httpClient.GetAsync(SavingListEndpoints.Export(memberId, branchId));
            // The body is read whatever the status code, so a failed export returns the text the
            // server sent and throws no exception.
            return await response.Content.ReadAsStringAsync();
        }

        public async Task<IResult<List<SavingStatementResponse>>> GetAllSavingStatement(string accountNo, string fromDate, string toDate)
        {
            var response = await _httpClient.GetAsync(SavingListEndpoints.Statement(accountNo, fromDate, toDate));
            return await response.ToResult<List<SavingStatementResponse>>();
        }

        /// <summary>The .xlsx of the account's movements in the range as base64 text.</summary>
        public async Task<string> ExportSavingStatementToExcelAsync(string accountNo, string fromDate, string toDate)
        {
            var response = await _httpClient.GetAsync(SavingListEndpoints.ExportStatement(accountNo, fromDate, toDate));
            // Handles the status code the same way as ExportToExcelAsync.
            return await response.Content.ReadAsStringAsync();
        }
    }
}
