/*
 * Defines the single MannualActivation API path.
 */
namespace SelviNex.Shared.Routes
{
    public static class ManualActivationEndpoints
    {
        public const string MannualActivation = "api/mannualactivation";
    }
}
