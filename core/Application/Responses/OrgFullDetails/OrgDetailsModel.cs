/*
 * Holds an organization's full name and address as display text.
 */
namespace SelviNex.Application.Responses.OrgFullDetails
{
    public class OrgDetailsModel
    {
        public string OrganizationFullName { get; set; }

        public string Address { get; set; }
    }
}
