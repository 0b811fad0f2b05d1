/*
 * Gets a branch's day-close value through the shared HttpClient; ToResult reads it as one
 * DateTime.
 */
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.ValidateDayClose
{
    public class ValidateDayCloseLogsManager : IValidateDayCloseLogsManager
    {
        private readonly HttpClient _httpClient;

        public ValidateDayCloseLogsManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<DateTime>> GetDayCloseLogs(string branchId)
        {
            var response = await _httpClient.GetAsync(SharedEndpoints.DayCloseLogs(branchId));
            // The payload is a single DateTime, not a list of log rows.
            return await response.ToResult<DateTime>();
        }
    }
}
