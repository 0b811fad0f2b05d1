/*
 * Fetches the members of one branch from a shared endpoint and returns them wrapped in a Result.
 */
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.ClientInfo
{
    public class ClientInfoManager : IClientInfoManager
    {
        private readonly HttpClient _httpClient;

        public ClientInfoManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<List<MemberByBranchResponseModel>>> GetMemberBranchId(int branchId)
        {
            // The branch id goes into the route built by SharedEndpoints.MembersByBranch; the
            // reply is parsed whatever its status code.
            var response = await _httpClient.GetAsync(SharedEndpoints.MembersByBranch(branchId));
            return await response.ToResult<List<MemberByBranchResponseModel>>();
        }
    }
}
