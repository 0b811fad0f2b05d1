using Microsoft.AspNetCore.Authorization;
using SelviNex.Shared.Constants.Permission;

namespace SelviNex.Client.Infrastructure.Authentication
{
    /// <summary>
    /// Answers every policy name with "the user holds a Permission claim of that name".
    /// </summary>
    public class PermissionPolicyProvider : IAuthorizationPolicyProvider
    {
        public Task<AuthorizationPolicy> GetDefaultPolicyAsync() =>
            Task.FromResult(new AuthorizationPolicyBuilder().RequireAuthenticatedUser().Build());

        public Task<AuthorizationPolicy> GetFallbackPolicyAsync() => Task.FromResult<AuthorizationPolicy>(null);

        public Task<AuthorizationPolicy> GetPolicyAsync(string policyName) =>
            Task.FromResult(new AuthorizationPolicyBuilder().RequireAuthenticatedUser().RequireClaim(ApplicationClaimTypes.Permission, policyName).Build());
    }
}
