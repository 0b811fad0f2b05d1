/*
 * Calls the member bank endpoints over the injected HttpClient: fetching the bank list, checking
 * an account's validity and saving bank details. The list and save replies are read into Result
 * wrappers, while the validity check binds the body to its own response type.
 */
using SelviNex.Application.Requests.MemberBank;
using SelviNex.Application.Responses.BankDetails;
using SelviNex.Client.Infrastructure.Extensions;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;
using System.Net.Http.Json;

namespace SelviNex.Client.Infrastructure.Managers.BankDetails
{
    public class BankDetailsManager : IBankDetailsManager
    {
        private readonly HttpClient _httpClient;

        public BankDetailsManager(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IResult<List<GetBankList>>> GetBankList()
        {
            var response = await _httpClient.GetAsync(MemberBankSetupEndpoints.BankList);
            return await response.ToResult<List<GetBankList>>();
        }

        /// <summary>
        /// Binds the reply body directly to AccValDynamicResponse instead of going through
        /// ToResult.
        /// </summary>
        public async Task<AccValDynamicResponse<AccountValidationResponseModel>> CheckBankValidity(MemberBankDetailsRequest request)
        {
            var response = await _httpClient.PostAsJsonAsync(MemberBankSetupEndpoints.CheckBankValidity, request);
            return await response.Content.ReadFromJsonAsync<AccValDynamicResponse<AccountValidationResponseModel>>();
        }

        public async Task<IResult> SaveMemberBankDetails(MemberBankDetailsRequest request)
        {
            // Posts the request as JSON; only the wrapper's success flag and messages come back.
            var response = await _httpClient.PostAsJsonAsync(MemberBankSetupEndpoints.MemberBankDetails, request);
            return await response.ToResult();
        }
    }
}
