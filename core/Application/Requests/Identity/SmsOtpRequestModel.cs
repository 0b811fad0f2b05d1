namespace SelviNex.Application.Requests.Identity
{
    public class SmsOtpRequestModel
    {
        public string username { get; set; }

        public string password { get; set; }

        public List<Jsondata> jsondata { get; set; }

        public string companycode { get; set; }
    }
}
