/*
 * Contract for fetching a user's profile picture as a string result.
 */
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Identity.Account
{
    public interface IAccountManager
    {
        Task<IResult<string>> GetProfilePictureAsync(string userId);
    }
}
