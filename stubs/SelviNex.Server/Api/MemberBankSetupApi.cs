/*
 * Serves bank lists and settings from the Store and checks an account by bank code and number,
 * scoring how well the given holder name matches by words. It also adds or replaces member bank
 * rows under store.Sync, where an Id of 0 adds a row numbered one past the highest.
 */
using SelviNex.Application.Requests.MemberBank;
using SelviNex.Application.Responses.BankDetails;
using SelviNex.Application.Responses.StaticVariable;
using SelviNex.Server.Data;
using SelviNex.Shared.Routes;
using SelviNex.Shared.Wrapper;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of member bank setup: banks, account check, member banks, settings.</summary>
    public static class MemberBankSetupApi
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet(MemberBankSetupEndpoints.BankList.Substring(4), (Store store) =>
                Result<List<GetBankList>>.Success(store.MemberBankSetup.Banks));
            api.MapPost(MemberBankSetupEndpoints.CheckBankValidity.Substring(4), (MemberBankDetailsRequest request, Store store) =>
            {
                var account = store.MemberBankSetup.BankAccounts.FirstOrDefault(a => a.BankCode == request.ConnectIPSBankCode && a.AccountNumber == request.AccountNumber);
                if (account == null)
                {
                    return new AccValDynamicResponse<AccountValidationResponseModel> { Succeeded = false, Messages = "Account not found" };
                }
                return new AccValDynamicResponse<AccountValidationResponseModel>
                {
                    Succeeded = true,
                    Messages = "Success",
                    Data = new AccountValidationResponseModel
                    {
                        NameMatchPercentage = NameMatch(request.AccountHolderName, account.AccountName),
                        AccountNumber = account.AccountNumber,
                        MobileNumber = account.MobileNumber,
                        AccountName = account.AccountName,
                    },
                };
            });
            api.MapPost(MemberBankSetupEndpoints.MemberBankDetails.Substring(4), (MemberBankDetailsRequest request, Store store) =>
            {
                var member = store.Member(request.MemberId);
                if (member == null || member.BranchId != request.BranchId)
                {
                    return Result.Fail("Member Not Found");
                }
                lock (store.Sync)
                {
                    var rows = store.MemberBankSetup.MemberBanks;
                    if (request.Id == 0)
                    {
                        request.Id = rows.Select(r => r.Id).DefaultIfEmpty().Max() + 1;
                        rows.Add(request);
                        return Result.Success("Saved");
                    }
                    var index = rows.FindIndex(r => r.Id == request.Id);
                    if (index < 0)
                    {
                        return Result.Fail("Member Bank Not Found");
                    }
                    rows[index] = request;
                    return Result.Success("Saved");
                }
            });
            api.MapGet(MemberBankSetupEndpoints.StaticVariable("{name}").Substring(4), (string name, Store store) =>
            {
                var setting = store.MemberBankSetup.Settings.FirstOrDefault(s => s.Name == name);
                return setting == null ? Result<StaticVariableResponse>.Fail("Setting not found") : Result<StaticVariableResponse>.Success(setting);
            });
        }

        /// <summary>Share, in per cent, of the account name's words found in the given name (the longer name counts).</summary>
        private static decimal NameMatch(string name, string accountName)
        {
            var given = Words(name);
            var held = Words(accountName);
            var total = Math.Max(given.Count, held.Count);
            return total == 0 ? 0 : 100m * held.Count(given.Contains) / total;
        }

        private static List<string> Words(string name) =>
            (name ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => w.ToLowerInvariant()).ToList();
    }
}
