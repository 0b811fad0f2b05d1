/*
 * Defines the claim type name used for permissions.
 */
namespace SelviNex.Shared.Constants.Permission
{
    public static class ApplicationClaimTypes
    {
        public const string Permission = "Permission";
    }
}
