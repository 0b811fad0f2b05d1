/*
 * Declares adding a manual activation, answered as raw text, and listing every activation as plain
 * models with no result wrapper.
 */
using SelviNex.Application.Requests.MannualActivation;
using SelviNex.Application.Responses.MannualActivation;

namespace SelviNex.Client.Infrastructure.Managers.MannualActivation
{
    public interface IMannualActivationManager
    {
        Task<string> AddMannualActivation(MannualActivationRequestModel model);

        Task<List<MannualActivationResponseModel>> GetMannualActivation();
    }
}
