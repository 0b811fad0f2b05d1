/*
 * Describes one SMS entry sent in an OTP request; SmsOtpRequestModel holds a list of them.
 */
namespace SelviNex.Application.Requests.Identity
{
    public class Jsondata
    {
        public string COMPANYCODE { get; set; }

        public string MEMBERNO { get; set; }

        public string PHONENO { get; set; }

        public string SMS { get; set; }

        public string MEETINGDATE { get; set; }

        public string CREATEDDATE { get; set; }

        /// <summary>
        /// BRANCH_ID is the only int here and defaults to 0 when unset. Every other field, the
        /// dates included, is text passed on as given.
        /// </summary>
        public int BRANCH_ID { get; set; }

        public string CENTERCODE { get; set; }

        public string STATUS { get; set; }
    }
}
