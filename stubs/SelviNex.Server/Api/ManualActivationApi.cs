/*
 * Lists and adds manual activation rows under store.Sync, on the route named by
 * ManualActivationEndpoints.MannualActivation minus its first four characters; the POST answers in
 * plain text.
 */
using SelviNex.Application.Requests.MannualActivation;
using SelviNex.Application.Responses.MannualActivation;
using SelviNex.Server.Data;
using SelviNex.Shared.Routes;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of manual activation.</summary>
    public static class ManualActivationApi
    {
        public static void Map(RouteGroupBuilder api)
        {
            var route = ManualActivationEndpoints.MannualActivation.Substring(4);
            api.MapGet(route, (Store store) =>
            {
                lock (store.Sync)
                {
                    return store.ManualActivation.Activations.Select(a => new MannualActivationResponseModel
                    {
                        Id = a.Id,
                        MemberId = a.MemberId,
                        PhoneNumber = a.PhoneNumber,
                        MemberName = store.Member(a.MemberId)?.MemberName,
                        BranchName = BranchName(store, a.MemberId),
                    }).ToList();
                }
            });
            api.MapPost(route, (MannualActivationRequestModel request, Store store) =>
            {
                if (string.IsNullOrWhiteSpace(request.MemberId) || string.IsNullOrWhiteSpace(request.MobileNo))
                {
                    return Results.Text("Member Id and Phone Number are required");
                }
                if (store.Member(request.MemberId) == null)
                {
                    return Results.Text("Member Not Found");
                }
                lock (store.Sync)
                {
                    var activations = store.ManualActivation.Activations;
                    activations.Add(new ActivationRow
                    {
                        Id = activations.Select(a => a.Id).DefaultIfEmpty().Max() + 1,
                        MemberId = request.MemberId,
                        PhoneNumber = request.MobileNo,
                    });
                }
                return Results.Text("Activated Successfully");
            });
        }

        private static string BranchName(Store store, string memberId)
        {
            var member = store.Member(memberId);
            return member == null ? null : store.Branches.FirstOrDefault(b => b.Id == member.BranchId)?.Name;
        }
    }
}
