/*
 * Empty implementation of an interceptor contract that itself declares no members.
 */
namespace SelviNex.Client.Infrastructure.Managers.Interceptors
{
    public class HttpInterceptorManager : IHttpInterceptorManager
    {
    }
}
