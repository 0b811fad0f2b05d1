namespace SelviNex.Client.Infrastructure.Managers.Identity.Users
{
    public interface IUserManager
    {
    }
}
