/*
 * Builds the identity API paths.
 */
namespace SelviNex.Shared.Routes
{
    public static class IdentityEndpoints
    {
        public const string Token = "api/identity/token";

        public const string UserMenu = "api/identity/menurole/user";

        /// <summary>
        /// Both helpers put their argument in the last path segment, so ProfilePicture("u1") gives
        /// "api/identity/account/profile-picture/u1".
        /// </summary>
        public static string ProfilePicture(string userId) => $"api/identity/account/profile-picture/{userId}";

        public static string OrgDetails(string clientId) => $"api/orgdetails/{clientId}";
    }
}
