namespace SelviNex.Client.Infrastructure.Managers.BankDetails
{
    public class BankDetailsManager : IBankDetailsManager
    {
        private readonly HttpClient _httpClient;

        public BankDetailsManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
    }
}
