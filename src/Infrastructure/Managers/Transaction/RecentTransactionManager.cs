namespace SelviNex.Client.Infrastructure.Managers.Transaction
{
    public class RecentTransactionManager : IRecentTransactionManager
    {
        private readonly HttpClient _httpClient;

        public RecentTransactionManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
    }
}
