namespace SelviNex.Client.Infrastructure.Managers.Installments
{
    public interface IInstallmentManager
    {
    }
}
