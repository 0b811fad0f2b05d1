namespace SelviNex.Client.Infrastructure.Managers.SavingList
{
    public interface ISavingListManager
    {
    }
}
