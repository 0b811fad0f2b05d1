/*
 * Reads single claim values off the signed-in user; each returns the first matching claim's value,
 * or null when the principal has no such claim.
 */
using System.Security.Claims;

namespace SelviNex.Client.Extensions
{
    internal static class ClaimsPrincipalExtensions
    {
        /// <summary>
        /// ClientId is looked up by a plain string type, while the other four use the standard
        /// ClaimTypes URIs.
        /// </summary>
        internal static string GetClientId(this ClaimsPrincipal claimsPrincipal) => claimsPrincipal.FindFirst("ClientId")?.Value;

        internal static string GetUserId(this ClaimsPrincipal claimsPrincipal) => claimsPrincipal.FindFirst(ClaimTypes.NameIdentifier)?.Value;

        internal static string GetFirstName(this ClaimsPrincipal claimsPrincipal) => claimsPrincipal.FindFirst(ClaimTypes.Name)?.Value;

        internal static string GetEmail(this ClaimsPrincipal claimsPrincipal) => claimsPrincipal.FindFirst(ClaimTypes.Email)?.Value;

        internal static string GetPhoneNumber(this ClaimsPrincipal claimsPrincipal) => claimsPrincipal.FindFirst(ClaimTypes.MobilePhone)?.Value;
    }
}
