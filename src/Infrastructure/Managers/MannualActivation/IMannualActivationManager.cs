namespace SelviNex.Client.Infrastructure.Managers.MannualActivation
{
    public interface IMannualActivationManager
    {
    }
}
