/*
 * Holds one member row listed for MannualActivation.
 */
namespace SelviNex.Application.Responses.MannualActivation
{
    public class MannualActivationResponseModel
    {
        public int SN { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// MemberId and PhoneNumber are text, while Id is an int; they are separate fields.
        /// </summary>
        public string MemberId { get; set; }

        public string PhoneNumber { get; set; }

        public string MemberName { get; set; }

        public string BranchName { get; set; }
    }
}
