/*
 * Pairs a member id with a display name for a branch's member list.
 */
namespace SelviNex.Application.Responses.ClientInfo
{
    public class MemberByBranchResponseModel
    {
        public string MemberId { get; set; }

        public string MemberName { get; set; }
    }
}
