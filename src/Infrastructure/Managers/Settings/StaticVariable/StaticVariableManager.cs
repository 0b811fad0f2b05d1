namespace SelviNex.Client.Infrastructure.Managers.Settings.StaticVariable
{
    public class StaticVariableManager : IStaticVariableManager
    {
        private readonly HttpClient _httpClient;

        public StaticVariableManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
    }
}
