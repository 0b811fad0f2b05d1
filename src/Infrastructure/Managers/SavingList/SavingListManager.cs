namespace SelviNex.Client.Infrastructure.Managers.SavingList
{
    public class SavingListManager : ISavingListManager
    {
        private readonly HttpClient _httpClient;

        public SavingListManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
    }
}
