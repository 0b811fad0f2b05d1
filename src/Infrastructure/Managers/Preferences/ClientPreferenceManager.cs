/*
 * Declares an empty class that Program registers as a scoped service.
 */
namespace SelviNex.Client.Infrastructure.Managers.Preferences
{
    public class ClientPreferenceManager
    {
    }
}
