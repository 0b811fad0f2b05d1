/*
 * Runs login and logout against the identity API and keeps three things aligned: the token in
 * session storage, the HttpClient's bearer header and the state HrStateProvider reports. Login
 * sets all three only after the server reports success, logout clears all three, and CurrentUser
 * asks the provider, which rereads storage.
 */
using Blazored.SessionStorage;
using SelviNex.Application.Requests.Identity;
using SelviNex.Application.Responses.Identity;
using SelviNex.Client.Infrastructure.Authentication;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Constants.Storage;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;

namespace SelviNex.Client.Infrastructure.Managers.Identity.Authentication
{
    public class AuthenticationManager : IAuthenticationManager
    {
        private readonly HttpClient _httpClient;
        private readonly ISessionStorageService _sessionStorage;
        private readonly HrStateProvider _stateProvider;

        public AuthenticationManager(HttpClient httpClient, ISessionStorageService sessionStorage, HrStateProvider stateProvider)
        {
            _httpClient = httpClient;
            _sessionStorage = sessionStorage;
            _stateProvider = stateProvider;
        }

        public async Task<ClaimsPrincipal> CurrentUser()
        {
            // Going through the provider means the answer reflects whatever token is in session
            // storage at this moment.
            var state = await _stateProvider.GetAuthenticationStateAsync();
            return state.User;
        }

        public async Task<IResult> Login(TokenRequest model)
        {
            var response = await _httpClient.PostAsJsonAsync(IdentityEndpoints.Token, model);
            var result = await response.ToResult<TokenResponse>();
            if (!result.Succeeded)
            {
                // Only the messages are carried over; on failure nothing is stored and the header
                // is left as it was.
                return Result.Fail(result.Messages.ToArray());
            }
            // Storing first means a later GetAuthenticationStateAsync call, which reads storage,
            // agrees with the state pushed below.
            await _sessionStorage.SetItemAsStringAsync(StorageConstants.AuthToken, result.Data.Token);
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", result.Data.Token);
            _stateProvider.MarkUserAsAuthenticated(result.Data.Token);
            return Result.Success();
        }

        public async Task<IResult> Logout()
        {
            await _sessionStorage.RemoveItemAsync(StorageConstants.AuthToken);
            _httpClient.DefaultRequestHeaders.Authorization = null;
            _stateProvider.MarkUserAsLoggedOut();
            return Result.Success();
        }
    }
}
