/*
 * Retrieves a user's profile picture from the identity endpoint and returns it as a string inside
 * a Result.
 */
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Identity.Account
{
    public class AccountManager : IAccountManager
    {
        private readonly HttpClient _httpClient;

        public AccountManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<string>> GetProfilePictureAsync(string userId)
        {
            // The user id becomes part of the route built by IdentityEndpoints.ProfilePicture.
            var response = await _httpClient.GetAsync(IdentityEndpoints.ProfilePicture(userId));
            return await response.ToResult<string>();
        }
    }
}
