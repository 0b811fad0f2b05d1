/*
 * Fetches one OrgDetailsModel as JSON for a client ID through the shared HttpClient, with no
 * result wrapper.
 */
using SelviNex.Application.Responses.OrgFullDetails;
using SelviNex.Shared.Routes;
using System.Net.Http.Json;

namespace SelviNex.Client.Infrastructure.Managers.OrgFullDetails
{
    public class OrgDetailsManager : IOrgDetailsManager
    {
        private readonly HttpClient _httpClient;

        public OrgDetailsManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<OrgDetailsModel> getOrgDetails(string clientId)
        {
            // A non-success status throws HttpRequestException instead of returning an error
            // result.
            return await _httpClient.GetFromJsonAsync<OrgDetailsModel>(IdentityEndpoints.OrgDetails(clientId));
        }
    }
}
