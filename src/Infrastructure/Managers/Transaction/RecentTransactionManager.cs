/*
 * Reads a member's transactions over a date range, exports them, and fetches one transaction's
 * details by bill number, all through the shared HttpClient. The two reads return an IResult from
 * ToResult; the export returns the raw body text.
 */
using SelviNex.Application.Responses.Transaction;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Transaction
{
    public class RecentTransactionManager : IRecentTransactionManager
    {
        private readonly HttpClient _httpClient;

        public RecentTransactionManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<List<RecentTransactionResponse>>> GetRecentTransaction(string memberId, string fromDate, string toDate)
        {
            var response = await _httpClient.GetAsync(RecentTransactionEndpoints.GetRecentTransaction(memberId, fromDate, toDate));
            return await response.ToResult<List<RecentTransactionResponse>>();
        }

        /// <summary>The .xlsx of the same rows, base64; the server sends it as plain text.</summary>
        public async Task<string> ExportToExcelAsync(string memberId, string fromDate, string toDate)
        {
            // Unlike the saving exports, GetStringAsync throws HttpRequestException on a
            // non-success status instead of returning the error body.
            return await _httpClient.GetStringAsync(RecentTransactionEndpoints.Export(memberId, fromDate, toDate));
        }

        public async Task<IResult<RecentTransactionDetailsModel>> GetRecentTransactionDetails(string billNo)
        {
            var response = await _httpClient.GetAsync(RecentTransactionEndpoints.Details(billNo));
            // Details come back as a single model, not a list.
            return await response.ToResult<RecentTransactionDetailsModel>();
        }
    }
}
