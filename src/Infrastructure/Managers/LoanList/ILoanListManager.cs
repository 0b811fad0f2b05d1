/*
 * Loan data queries: interest rates, a member's loans in a branch, and per-loan statement,
 * projection and disbursement history, plus a payment statement across a date range. Each query
 * except the payment statement has a matching export that returns text rather than a Result.
 */
using SelviNex.Application.Requests;
using SelviNex.Application.Responses.LoanList;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.LoanList
{
    public interface ILoanListManager
    {
        Task<IResult<List<InterestRateResponse>>> GetInterestRate();

        Task<string> ExportInterestRate();

        Task<IResult<List<LoanListResponse>>> GetById(string memberId, string branchId);

        Task<string> ExportToExcelAsync(string memberId, string branchId);

        Task<IResult<List<LoanStatementResponse>>> GetAllLoanStatement(string loanNo);

        Task<string> ExportLoanStatement(string loanNo);

        Task<IResult<LoanProjectionResponseModel>> GetLoanProjection(string loanNo);

        Task<string> ExportLoanProjection(string loanNo);

        Task<IResult<List<LoanDisbursmentHistory>>> GetLoanDisburment(string loanNo);

        Task<string> ExportLoanDisbursment(string loanNo);

        Task<IResult<UnifiedLoanPaymentStatementResponse>> GetUnifiedLoanPaymentStatement(string memberId, string fromDate, string toDate);
    }
}
