/*
 * Contract for looking up the members that belong to a given branch.
 */
using SelviNex.Application.Responses.ClientInfo;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.ClientInfo
{
    public interface IClientInfoManager
    {
        Task<IResult<List<MemberByBranchResponseModel>>> GetMemberBranchId(int branchId);
    }
}
