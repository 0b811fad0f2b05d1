/*
 * Member bank operations the UI depends on: list banks, validate an account and save details;
 * BankDetailsManager implements them over HTTP.
 */
using SelviNex.Application.Requests.MemberBank;
using SelviNex.Application.Responses.BankDetails;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Client.Infrastructure.Managers.BankDetails
{
    public interface IBankDetailsManager
    {
        Task<IResult<List<GetBankList>>> GetBankList();

        Task<AccValDynamicResponse<AccountValidationResponseModel>> CheckBankValidity(MemberBankDetailsRequest request);

        Task<IResult> SaveMemberBankDetails(MemberBankDetailsRequest request);
    }
}
