namespace SelviNex.Client.Infrastructure.Managers.Transaction
{
    public interface IRecentTransactionManager
    {
    }
}
