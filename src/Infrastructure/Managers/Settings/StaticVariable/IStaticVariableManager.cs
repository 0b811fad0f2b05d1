/*
 * Declares a lookup of one static variable by name, wrapped in IResult.
 */
using SelviNex.Application.Responses.StaticVariable;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.Settings.StaticVariable
{
    public interface IStaticVariableManager
    {
        Task<IResult<StaticVariableResponse>> GetByNameAsync(string name);
    }
}
