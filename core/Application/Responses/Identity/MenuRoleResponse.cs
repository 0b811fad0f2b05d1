/*
 * Describes one menu entry a role may see, including its icon and path.
 */
namespace SelviNex.Application.Responses.Identity
{
    public class MenuRoleResponse
    {
        /// <summary>
        /// ParentItem is text, so menu nesting is expressed by matching this value against other
        /// entries rather than by object references.
        /// </summary>
        public string ParentItem { get; set; }

        public string MenuName { get; set; }

        public string MenuNameNepali { get; set; }

        public string Icon { get; set; }

        public string Path { get; set; }
    }
}
