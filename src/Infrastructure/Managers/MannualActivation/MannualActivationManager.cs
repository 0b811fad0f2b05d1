namespace SelviNex.Client.Infrastructure.Managers.MannualActivation
{
    public class MannualActivationManager : IMannualActivationManager
    {
        private readonly HttpClient _httpClient;

        public MannualActivationManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
    }
}
