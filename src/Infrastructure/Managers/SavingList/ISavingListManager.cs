/*
 * Declares reads of a member's saving accounts and of one account's statement over a date range,
 * each paired with an Excel export returned as a string.
 */
using SelviNex.Application.Responses.SavingList;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.SavingList
{
    public interface ISavingListManager
    {
        Task<IResult<List<SavingListResponse>>> GetById(string memberId, string branchId);

        Task<string> ExportToExcelAsync(string memberId, string branchId);

        Task<IResult<List<SavingStatementResponse>>> GetAllSavingStatement(string accountNo, string fromDate, string toDate);

        Task<string> ExportSavingStatementToExcelAsync(string accountNo, string fromDate, string toDate);
    }
}
