/*
 * Groups several Jsondata entries under one companycode, with lowercase property names.
 */
namespace SelviNex.Application.Requests.Identity
{
    public class SmsOtpRequestModel
    {
        public List<Jsondata> jsondata { get; set; }

        public string companycode { get; set; }
    }
}
