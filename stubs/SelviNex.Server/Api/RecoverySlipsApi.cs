using SelviNex.Application.Responses.Transaction;
using SelviNex.Server.Data;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;
using System.Globalization;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of recovery slips: the bills of a date range, their export and one bill's details.</summary>
    public static class RecoverySlipsApi
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("recenttransaction", (string memberId, string fromDate, string toDate, Store store) =>
            {
                var rows = Bills(store, memberId, fromDate, toDate);
                return rows == null
                    ? Result<List<RecentTransactionResponse>>.Fail("From Date and To Date must be BS dates such as 2081/5/7")
                    : Result<List<RecentTransactionResponse>>.Success(rows);
            });
            api.MapGet("recenttransaction/export", (string memberId, string fromDate, string toDate, Store store) =>
            {
                var rows = Bills(store, memberId, fromDate, toDate);
                return rows == null
                    ? Results.BadRequest("From Date and To Date must be BS dates such as 2081/05/07")
                    : Results.Text(SharedApi.Excel(rows.Select((r, i) => new { SN = i + 1, r.Date, r.MemberId, r.BillNo, r.Name })));
            });
            api.MapGet("recenttransaction/{billNo}", (string billNo, Store store) =>
            {
                lock (store.Sync)
                {
                    var bill = store.RecoverySlips.Bills.FirstOrDefault(b => b.BillNo == billNo);
                    return bill == null
                        ? Result<RecentTransactionDetailsModel>.Fail("Bill not found")
                        : Result<RecentTransactionDetailsModel>.Success(Details(store, bill));
                }
            });
        }

        /// <summary>
        /// The bills of the member (every member's when none is given) whose receipt date in BS lies
        /// within [fromDate, toDate], newest first; null when either date is not BS text.
        /// </summary>
        private static List<RecentTransactionResponse> Bills(Store store, string memberId, string fromDate, string toDate)
        {
            var from = Bs(fromDate);
            var to = Bs(toDate);
            if (from == null || to == null)
            {
                return null;
            }
            lock (store.Sync)
            {
                return store.RecoverySlips.Bills
                    .Where(b => string.IsNullOrEmpty(memberId) || b.MemberId == memberId)
                    .Select(b => (Bill: b, Date: ConvertNE.ConvertEToNWithDash(store.Day(b.Day))))
                    .Where(b => Bs(b.Date) is var date && date.Value.CompareTo(from.Value) >= 0 && date.Value.CompareTo(to.Value) <= 0)
                    .OrderByDescending(b => b.Bill.Day)
                    .ThenBy(b => b.Bill.BillNo)
                    .Select(b => new RecentTransactionResponse
                    {
                        Date = b.Date,
                        MemberId = b.Bill.MemberId,
                        BillNo = b.Bill.BillNo,
                        Name = store.Member(b.Bill.MemberId)?.MemberName,
                    })
                    .ToList();
            }
        }

        private static RecentTransactionDetailsModel Details(Store store, BillRow bill) => new RecentTransactionDetailsModel
        {
            PaymentMode = bill.PaymentMode,
            AMOUNT = bill.Amount,
            RECEIPTDATE = store.Day(bill.Day).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            TransactionDetails = bill.Loans.Select(l => new RecentTransactionLoanDetail
            {
                Loanno = l.LoanNo,
                LoanType = l.LoanType,
                PreviousBalance = l.PreviousBalance,
                Principal = l.Principal,
                Interest = l.Interest,
                Rate = l.Rate,
                Fine = l.Fine,
                rebate = l.Rebate,
                RemainingBalance = l.RemainingBalance,
                NextPrincipal = l.NextPrincipal,
                NextInterest = l.NextInterest,
                NextPaymentDate = ConvertNE.ConvertEToNWithDash(store.Day(l.NextPaymentDay)),
            }).ToList(),
            accountDetail = bill.Deposits.Select(d => new RecentTransactionAccountDetail { AccountNo = d.AccountNo, BALANCE = d.Amount }).ToList(),
        };

        /// <summary>BS text "yyyy/M/d" or "yyyy-MM-dd" (leading zeros optional) as a comparable (year, month, day).</summary>
        private static (int, int, int)? Bs(string text)
        {
            var parts = (text ?? string.Empty).Split('/', '-');
            return parts.Length == 3 && int.TryParse(parts[0], out var year) && int.TryParse(parts[1], out var month) && int.TryParse(parts[2], out var day)
                ? (year, month, day)
                : null;
        }
    }
}
