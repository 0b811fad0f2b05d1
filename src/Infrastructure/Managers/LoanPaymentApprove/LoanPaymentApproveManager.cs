namespace SelviNex.Client.Infrastructure.Managers.LoanPaymentApprove
{
    public class LoanPaymentApproveManager : ILoanPaymentApproveManager
    {
        private readonly HttpClient _httpClient;

        public LoanPaymentApproveManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
    }
}
