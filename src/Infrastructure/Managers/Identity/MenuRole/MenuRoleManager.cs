/*
 * Loads the signed-in user's menu list from the identity endpoint, turning an unsuccessful HTTP
 * status into an empty list instead of parsing the body.
 */
using SelviNex.Application.Responses.Identity;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Identity.MenuRole
{
    public class MenuRoleManager : IMenuRoleManager
    {
        private readonly HttpClient _httpClient;

        public MenuRoleManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<List<MenuRoleResponse>>> GetUserMenuListAsync()
        {
            var response = await _httpClient.GetAsync(IdentityEndpoints.UserMenu);
            if (!response.IsSuccessStatusCode)
            {
                // Succeeded stays false, Data is an empty list rather than null, and the reason
                // phrase is added to the initialized Messages list.
                return new Result<List<MenuRoleResponse>> { Data = new List<MenuRoleResponse>(), Messages = { response.ReasonPhrase } };
            }
            return await response.ToResult<List<MenuRoleResponse>>();
        }
    }
}
