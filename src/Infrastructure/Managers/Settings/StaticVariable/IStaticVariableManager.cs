namespace SelviNex.Client.Infrastructure.Managers.Settings.StaticVariable
{
    public interface IStaticVariableManager
    {
    }
}
