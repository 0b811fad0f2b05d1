/*
 * Contract for fetching the menu entries available to the signed-in user.
 */
using SelviNex.Application.Responses.Identity;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Identity.MenuRole
{
    public interface IMenuRoleManager
    {
        Task<IResult<List<MenuRoleResponse>>> GetUserMenuListAsync();
    }
}
