using SelviNex.Application.Responses.SavingList;
using SelviNex.Server.Data;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;
using System.Globalization;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of saving accounts: a member's saving accounts and an account's statement.</summary>
    public static class SavingAccountsApi
    {
        private static readonly CultureInfo EnUs = new CultureInfo("en-US");

        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("savinglist", (Store store, string memberId = null, string branchId = null) =>
            {
                lock (store.Sync)
                {
                    return Result<List<SavingListResponse>>.Success(Accounts(store, memberId, branchId));
                }
            });
            api.MapGet("savinglist/export", (Store store, string memberId = null, string branchId = null) =>
            {
                lock (store.Sync)
                {
                    return SharedApi.Excel(Accounts(store, memberId, branchId));
                }
            });
            api.MapGet("savinglist/statement", (Store store, string accountNo = null, string fromDate = null, string toDate = null) =>
            {
                lock (store.Sync)
                {
                    var rows = Statement(store, accountNo, fromDate, toDate, out var error);
                    return rows == null ? Result<List<SavingStatementResponse>>.Fail(error) : Result<List<SavingStatementResponse>>.Success(rows);
                }
            });
            api.MapGet("savinglist/statement/export", (Store store, string accountNo = null, string fromDate = null, string toDate = null) =>
            {
                lock (store.Sync)
                {
                    var rows = Statement(store, accountNo, fromDate, toDate, out var error);
                    return rows == null ? Results.BadRequest(error) : Results.Text(SharedApi.Excel(rows));
                }
            });
        }

        /// <summary>The member's accounts (only when the member is of that branch), balances from the movements.</summary>
        private static List<SavingListResponse> Accounts(Store store, string memberId, string branchId)
        {
            var member = store.Member(memberId);
            if (member == null || (!string.IsNullOrEmpty(branchId) && branchId != member.BranchId.ToString()))
            {
                return new List<SavingListResponse>();
            }
            return store.SavingAccounts.Accounts
                .Where(a => a.MemberId == member.MemberId)
                .Select((a, i) => new SavingListResponse
                {
                    SN = i + 1,
                    AccType = a.AccType,
                    AccountNo = a.AccountNo,
                    Balance = a.OpeningBalance + Movements(store, a.AccountNo).Sum(m => m.Deposit - m.Withdraw),
                    MinimumBalance = a.MinimumBalance,
                    Interest = a.Interest,
                })
                .ToList();
        }

        /// <summary>
        /// The account's movements dated within [fromDate, toDate] (en-US date text, time ignored),
        /// oldest first, each with the balance after it. Null with <paramref name="error"/> set when
        /// the account or a date is unknown.
        /// </summary>
        private static List<SavingStatementResponse> Statement(Store store, string accountNo, string fromDate, string toDate, out string error)
        {
            error = null;
            var account = store.SavingAccounts.Accounts.FirstOrDefault(a => a.AccountNo == accountNo);
            if (account == null)
            {
                error = "Account not found";
                return null;
            }
            if (!TryParseDate(fromDate, out var from) || !TryParseDate(toDate, out var to))
            {
                error = "Invalid date";
                return null;
            }
            var rows = new List<SavingStatementResponse>();
            var balance = account.OpeningBalance;
            foreach (var movement in Movements(store, accountNo))
            {
                balance += movement.Deposit - movement.Withdraw;
                var date = store.Day(movement.Day);
                if (date >= from && date <= to)
                {
                    rows.Add(new SavingStatementResponse
                    {
                        SystemDate = ConvertNE.ConvertEToNWithDash(date),
                        Remarks = movement.Remarks,
                        WithdrawAmount = Amount(movement.Withdraw),
                        DepositAmount = Amount(movement.Deposit),
                        Balance = balance.ToString(EnUs),
                    });
                }
            }
            return rows;
        }

        /// <summary>The account's movements, oldest first (seed order within a day).</summary>
        private static IEnumerable<SavingMovementRow> Movements(Store store, string accountNo) =>
            store.SavingAccounts.Movements.Where(m => m.AccountNo == accountNo).OrderBy(m => m.Day);

        private static string Amount(decimal value) => value == 0 ? "" : value.ToString(EnUs);

        /// <summary>The date part of a client's <c>DateTime.ToString()</c> text, e.g. "8/1/2024 12:00:00 AM".</summary>
        private static bool TryParseDate(string text, out DateTime date)
        {
            date = default;
            var parts = (text ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > 0 && DateTime.TryParse(parts[0], EnUs, DateTimeStyles.None, out date);
        }
    }
}
