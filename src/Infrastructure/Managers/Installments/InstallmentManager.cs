namespace SelviNex.Client.Infrastructure.Managers.Installments
{
    public class InstallmentManager : IInstallmentManager
    {
        private readonly HttpClient _httpClient;

        public InstallmentManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
    }
}
