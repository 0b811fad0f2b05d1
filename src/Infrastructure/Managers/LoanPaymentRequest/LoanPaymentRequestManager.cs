namespace SelviNex.Client.Infrastructure.Managers.LoanPaymentRequest
{
    public class LoanPaymentRequestManager : ILoanPaymentRequestManager
    {
        private readonly HttpClient _httpClient;

        public LoanPaymentRequestManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
    }
}
