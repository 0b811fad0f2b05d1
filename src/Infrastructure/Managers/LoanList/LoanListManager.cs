/*
 * Serves loan queries and their exports over the injected HttpClient. Queries send a GET and read
 * the body into a Result wrapper regardless of status code; exports use GetStringAsync, which
 * throws HttpRequestException on an unsuccessful status instead of returning a body. Routes come
 * from SharedEndpoints for interest rates, LoanListEndpoints for per-member and per-loan data, and
 * InstallmentEndpoints for the unified payment statement.
 */
using SelviNex.Application.Requests;
using SelviNex.Application.Responses.LoanList;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.LoanList
{
    public class LoanListManager : ILoanListManager
    {
        private readonly HttpClient _httpClient;

        public LoanListManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<List<InterestRateResponse>>> GetInterestRate()
        {
            // Interest rates are not tied to a member or loan, so this route takes no arguments.
            var response = await _httpClient.GetAsync(SharedEndpoints.InterestRate);
            return await response.ToResult<List<InterestRateResponse>>();
        }

        public async Task<string> ExportInterestRate()
        {
            return await _httpClient.GetStringAsync(SharedEndpoints.ExportInterestRate);
        }

        public async Task<IResult<List<LoanListResponse>>> GetById(string memberId, string branchId)
        {
            var response = await _httpClient.GetAsync(LoanListEndpoints.GetById(memberId, branchId));
            return await response.ToResult<List<LoanListResponse>>();
        }

        public async Task<string> ExportToExcelAsync(string memberId, string branchId)
        {
            // The export takes the same member-then-branch argument order as GetById.
            return await _httpClient.GetStringAsync(LoanListEndpoints.Export(memberId, branchId));
        }

        public async Task<IResult<List<LoanStatementResponse>>> GetAllLoanStatement(string loanNo)
        {
            // Statement, projection and disbursement each key on the loan number alone, unlike
            // GetById, which needs member and branch.
            var response = await _httpClient.GetAsync(LoanListEndpoints.Statement(loanNo));
            return await response.ToResult<List<LoanStatementResponse>>();
        }

        public async Task<string> ExportLoanStatement(string loanNo)
        {
            return await _httpClient.GetStringAsync(LoanListEndpoints.ExportStatement(loanNo));
        }

        public async Task<IResult<LoanProjectionResponseModel>> GetLoanProjection(string loanNo)
        {
            var response = await _httpClient.GetAsync(LoanListEndpoints.Projection(loanNo));
            // Projection returns a single model, while statement and disbursement return lists.
            return await response.ToResult<LoanProjectionResponseModel>();
        }

        public async Task<string> ExportLoanProjection(string loanNo)
        {
            return await _httpClient.GetStringAsync(LoanListEndpoints.ExportProjection(loanNo));
        }

        public async Task<IResult<List<LoanDisbursmentHistory>>> GetLoanDisburment(string loanNo)
        {
            var response = await _httpClient.GetAsync(LoanListEndpoints.Disbursment(loanNo));
            return await response.ToResult<List<LoanDisbursmentHistory>>();
        }

        public async Task<string> ExportLoanDisbursment(string loanNo)
        {
            return await _httpClient.GetStringAsync(LoanListEndpoints.ExportDisbursment(loanNo));
        }

        public async Task<IResult<UnifiedLoanPaymentStatementResponse>> GetUnifiedLoanPaymentStatement(string memberId, string fromDate, string toDate)
        {
            // Routed through InstallmentEndpoints rather than LoanListEndpoints; this method
            // passes the from and to date strings into the route unchanged.
            var response = await _httpClient.GetAsync(InstallmentEndpoints.UnifiedLoanPaymentStatement(memberId, fromDate, toDate));
            return await response.ToResult<UnifiedLoanPaymentStatementResponse>();
        }
    }
}
