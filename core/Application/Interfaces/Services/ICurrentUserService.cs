/*
 * Declares an interface with no members, so implementers need provide nothing.
 */
namespace SelviNex.Application.Interfaces.Services
{
    public interface ICurrentUserService
    {
    }
}
