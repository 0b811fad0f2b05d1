/*
 * An empty public class; it holds no state and defines no members.
 */
namespace SelviNex.Shared.Settings
{
    public class GlobalVariable
    {
    }
}
