/*
 * Interface with no members; HttpInterceptorManager implements it.
 */
namespace SelviNex.Client.Infrastructure.Managers.Interceptors
{
    public interface IHttpInterceptorManager
    {
    }
}
