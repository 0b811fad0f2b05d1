using SelviNex.Application.Responses.LoanList;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.LoanList
{
    public interface ILoanListManager
    {
        Task<IResult<List<InterestRateResponse>>> GetInterestRate();

        Task<IResult<UnifiedLoanPaymentStatementResponse>> GetUnifiedLoanPaymentStatement(string memberId, string fromDate, string toDate);
    }
}
