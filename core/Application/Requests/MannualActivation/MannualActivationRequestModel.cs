/*
 * Pairs a member id with a mobile number for a MannualActivation request.
 */
namespace SelviNex.Application.Requests.MannualActivation
{
    public class MannualActivationRequestModel
    {
        public string MemberId { get; set; }

        public string MobileNo { get; set; }
    }
}
