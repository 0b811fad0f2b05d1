/*
 * Defines the culture names for English (en-US) and Nepali (ne-NP).
 */
namespace SelviNex.Shared.Constants.Localization
{
    public static class LocalizationConstants
    {
        public const string DefaultCulture = "en-US";

        public const string NepaliCulture = "ne-NP";
    }
}
