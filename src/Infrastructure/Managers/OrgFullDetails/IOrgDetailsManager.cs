/*
 * Declares one call that fetches an organisation's details by client ID.
 */
using SelviNex.Application.Responses.OrgFullDetails;

namespace SelviNex.Client.Infrastructure.Managers.OrgFullDetails
{
    public interface IOrgDetailsManager
    {
        Task<OrgDetailsModel> getOrgDetails(string clientId);
    }
}
