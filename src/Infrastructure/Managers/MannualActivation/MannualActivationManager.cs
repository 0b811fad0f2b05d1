/*
 * Posts and reads manual activations on one shared route, without the IResult wrapper that the
 * other managers use.
 */
using SelviNex.Application.Requests.MannualActivation;
using SelviNex.Application.Responses.MannualActivation;
using SelviNex.Shared.Routes;
using System.Net.Http.Json;

namespace SelviNex.Client.Infrastructure.Managers.MannualActivation
{
    public class MannualActivationManager : IMannualActivationManager
    {
        private readonly HttpClient _httpClient;

        public MannualActivationManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<string> AddMannualActivation(MannualActivationRequestModel model)
        {
            var response = await _httpClient.PostAsJsonAsync(ManualActivationEndpoints.MannualActivation, model);
            // Returns the body as text for every status code. Nothing is parsed, and a failed
            // request throws nothing here.
            return await response.Content.ReadAsStringAsync();
        }

        public async Task<List<MannualActivationResponseModel>> GetMannualActivation()
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status and gives null
            // when the body is JSON null.
            return await _httpClient.GetFromJsonAsync<List<MannualActivationResponseModel>>(ManualActivationEndpoints.MannualActivation);
        }
    }
}
