/*
 * Defines the key under which the auth token is stored.
 */
namespace SelviNex.Shared.Constants.Storage
{
    public static class StorageConstants
    {
        public const string AuthToken = "authToken";
    }
}
