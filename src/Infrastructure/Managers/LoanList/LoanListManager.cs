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
            var response = await _httpClient.GetAsync(SharedEndpoints.InterestRate);
            return await response.ToResult<List<InterestRateResponse>>();
        }

        public async Task<IResult<UnifiedLoanPaymentStatementResponse>> GetUnifiedLoanPaymentStatement(string memberId, string fromDate, string toDate)
        {
            var response = await _httpClient.GetAsync(InstallmentEndpoints.UnifiedLoanPaymentStatement(memberId, fromDate, toDate));
            return await response.ToResult<UnifiedLoanPaymentStatementResponse>();
        }
    }
}
