/*
 * Login, logout and current-user lookup; AuthenticationManager implements them with session
 * storage and HrStateProvider.
 */
using SelviNex.Application.Requests.Identity;
using SelviNex.Shared.Wrapper;
using System.Security.Claims;

namespace SelviNex.Client.Infrastructure.Managers.Identity.Authentication
{
    public interface IAuthenticationManager
    {
        Task<IResult> Login(TokenRequest model);

        Task<IResult> Logout();

        Task<ClaimsPrincipal> CurrentUser();
    }
}
