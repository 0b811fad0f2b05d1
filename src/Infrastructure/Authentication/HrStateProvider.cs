/*
 * Keeps Blazor's authentication state in step with a JWT held in browser session storage: each
 * state request reads the token, sets or clears the shared HttpClient's bearer header, and builds
 * a principal from claims decoded out of the token's payload. MarkUserAsAuthenticated and
 * MarkUserAsLoggedOut push a new state to subscribers without touching storage, so callers must
 * write or remove the stored token themselves.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components.Authorization;
using SelviNex.Shared.Constants.Storage;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json;

namespace SelviNex.Client.Infrastructure.Authentication
{
    public class HrStateProvider : AuthenticationStateProvider
    {
        private readonly HttpClient _httpClient;
        private readonly ISessionStorageService _sessionStorage;

        public HrStateProvider(HttpClient httpClient, ISessionStorageService sessionStorage)
        {
            _httpClient = httpClient;
            _sessionStorage = sessionStorage;
        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            // Storage is read on every call, so the stored token alone decides who the user is.
            var savedToken = await _sessionStorage.GetItemAsStringAsync(StorageConstants.AuthToken);
            if (string.IsNullOrWhiteSpace(savedToken))
            {
                // Clearing the header keeps later requests from carrying a token that is no longer
                // stored.
                _httpClient.DefaultRequestHeaders.Authorization = null;
                // An identity with no authentication type counts as unauthenticated.
                return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
            }
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", savedToken);
            // Passing "jwt" as the authentication type is what makes IsAuthenticated true.
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(GetClaimsFromJwt(savedToken), "jwt")));
        }

        public void MarkUserAsAuthenticated(string token)
        {
            var user = new ClaimsPrincipal(new ClaimsIdentity(GetClaimsFromJwt(token), "jwt"));
            NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(user)));
        }

        public void MarkUserAsLoggedOut()
        {
            var user = new ClaimsPrincipal(new ClaimsIdentity());
            NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(user)));
        }

        private static IEnumerable<Claim> GetClaimsFromJwt(string jwt)
        {
            // Takes the middle of the three dot-separated segments and maps base64url characters
            // back to standard base64.
            var payload = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of four: a 22-character payload gets two '=', a 24-character one
            // gets none.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Convert.FromBase64String(payload));
            var claims = new List<Claim>();
            foreach (var (type, value) in values)
            {
                // An array value, such as several roles, becomes one claim per item under the same
                // type.
                if (value.ValueKind == JsonValueKind.Array)
                {
                    claims.AddRange(value.EnumerateArray().Select(item => new Claim(type, item.ToString())));
                }
                else
                {
                    claims.Add(new Claim(type, value.ToString()));
                }
            }
            return claims;
        }
    }
}
