/*
 * Fetches every setup row of the named table with one GET built by SharedEndpoints and converts
 * the response with ToResult.
 */
using SelviNex.Application.Features.TableSetup.Queries.GetAll;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Settings.TableSetup
{
    public class TableSetupManager : ITableSetupManager
    {
        private readonly HttpClient _httpClient;

        public TableSetupManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<List<GetAllTableSetupResponse>>> GetAllAsync(string tableName)
        {
            // The table name goes to the route builder as given; nothing here checks that it is
            // non-empty.
            var response = await _httpClient.GetAsync(SharedEndpoints.TableSetup(tableName));
            return await response.ToResult<List<GetAllTableSetupResponse>>();
        }
    }
}
