/*
 * Declares a member's transactions between two dates, their Excel export as a string, and one
 * transaction's details by bill number.
 */
using SelviNex.Application.Responses.Transaction;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Transaction
{
    public interface IRecentTransactionManager
    {
        Task<IResult<List<RecentTransactionResponse>>> GetRecentTransaction(string memberId, string fromDate, string toDate);

        Task<string> ExportToExcelAsync(string memberId, string fromDate, string toDate);

        Task<IResult<RecentTransactionDetailsModel>> GetRecentTransactionDetails(string billNo);
    }
}
