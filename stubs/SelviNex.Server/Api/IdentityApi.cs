using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using SelviNex.Application.Requests.Identity;
using SelviNex.Application.Responses.Identity;
using SelviNex.Server.Data;
using SelviNex.Shared.Constants.Permission;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;
using System.Security.Claims;

namespace SelviNex.Server.Api
{
    /// <summary>Routes: sign-in token, menu, profile picture, organisation details.</summary>
    public static class IdentityApi
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapPost(IdentityEndpoints.Token.Substring(4), (TokenRequest request, Store store, SymmetricSecurityKey key) =>
            {
                var user = store.Users.FirstOrDefault(u => u.UserName == request.UserName && u.Password == request.Password);
                if (user == null)
                {
                    return Result<TokenResponse>.Fail("Invalid user name or password.");
                }
                return Result<TokenResponse>.Success(new TokenResponse { Token = CreateToken(user, store, key) });
            });
        }

        public static void MapSecured(RouteGroupBuilder api)
        {
            api.MapGet(IdentityEndpoints.UserMenu.Substring(4), (ClaimsPrincipal user, Store store) =>
            {
                var userType = int.Parse(user.FindFirst("UserTypeId").Value);
                var menu = store.Menus.Where(m => m.UserTypes.Contains(userType))
                    .Select(m => new MenuRoleResponse { ParentItem = m.ParentItem, MenuName = m.MenuName, MenuNameNepali = m.MenuNameNepali, Icon = m.Icon, Path = m.Path })
                    .ToList();
                return Result<List<MenuRoleResponse>>.Success(menu);
            });
            api.MapGet("identity/account/profile-picture/{userId}", (string userId) => Result<string>.Success(""));
            api.MapGet("orgdetails/{clientId}", (string clientId, Store store) => store.Organisation);
        }

        private static string CreateToken(UserRow user, Store store, SymmetricSecurityKey key)
        {
            var claims = new List<Claim>
            {
                new Claim(ClaimTypes.NameIdentifier, user.UserId),
                new Claim(ClaimTypes.Name, user.Name),
                new Claim(ClaimTypes.Email, user.Email),
                new Claim(ClaimTypes.MobilePhone, user.Phone),
                new Claim("UserTypeId", user.UserTypeId.ToString()),
                new Claim("BranchId", user.BranchId.ToString()),
                new Claim("OPDate", store.OperatingDate.ToString("yyyy-MM-dd")),
            };
            if (!string.IsNullOrEmpty(user.ClientId))
            {
                claims.Add(new Claim("ClientId", user.ClientId));
            }
            claims.AddRange(store.Permissions.Except(user.Denied).Select(p => new Claim(ApplicationClaimTypes.Permission, p)));
            return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Expires = DateTime.UtcNow.AddDays(1),
                SigningCredentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256),
            });
        }
    }
}
