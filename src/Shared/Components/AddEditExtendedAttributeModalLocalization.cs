/*
 * Empty public class with no members, state or behavior.
 */
using Microsoft.AspNetCore.Components;

namespace SelviNex.Client.Shared.Components;

public class AddEditExtendedAttributeModalLocalization
{
}
