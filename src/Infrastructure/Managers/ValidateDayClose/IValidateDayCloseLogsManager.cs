/*
 * Declares a call that returns one DateTime for a branch, wrapped in IResult.
 */
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.ValidateDayClose
{
    public interface IValidateDayCloseLogsManager
    {
        Task<IResult<DateTime>> GetDayCloseLogs(string branchId);
    }
}
