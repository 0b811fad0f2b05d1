/*
 * Looks up one static variable by name through the shared HttpClient and ToResult.
 */
using SelviNex.Application.Responses.StaticVariable;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Settings.StaticVariable
{
    public class StaticVariableManager : IStaticVariableManager
    {
        private readonly HttpClient _httpClient;

        public StaticVariableManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<StaticVariableResponse>> GetByNameAsync(string name)
        {
            // The route comes from MemberBankSetupEndpoints.
            var response = await _httpClient.GetAsync(MemberBankSetupEndpoints.StaticVariable(name));
            return await response.ToResult<StaticVariableResponse>();
        }
    }
}
