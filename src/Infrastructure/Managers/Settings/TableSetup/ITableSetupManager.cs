/*
 * Declares fetching every setup row of a table named by the caller, wrapped in IResult.
 */
using SelviNex.Application.Features.TableSetup.Queries.GetAll;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Settings.TableSetup
{
    public interface ITableSetupManager
    {
        Task<IResult<List<GetAllTableSetupResponse>>> GetAllAsync(string tableName);
    }
}
