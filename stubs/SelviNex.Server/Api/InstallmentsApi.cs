using SelviNex.Application.Responses.Installments;
using SelviNex.Application.Responses.LoanList;
using SelviNex.Server.Data;
using SelviNex.Shared.Settings;
using SelviNex.Shared.Wrapper;
using System.Globalization;

namespace SelviNex.Server.Api
{
    /// <summary>
    /// Routes of installments: the current and next month's dues of a member's running
    /// loans, their Excel exports, and the monthly loan statement built from the receipts.
    /// </summary>
    public static class InstallmentsApi
    {
        private static readonly CultureInfo EnUs = CultureInfo.GetCultureInfo("en-US");

        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("installments/current", (string memberId, string date, string branchId, Store store, ILoggerFactory logger) =>
            {
                logger.CreateLogger(nameof(InstallmentsApi)).LogInformation("Current installment of {MemberId} asked for {Date}", memberId, date);
                return Result<CurrentInstallmentResponse>.Success(new CurrentInstallmentResponse { CurrentInstallmentList = Current(store, memberId, branchId) });
            });
            api.MapGet("installments/current/export", (string memberId, string date, string branchId, Store store) =>
                SharedApi.Excel(Current(store, memberId, branchId).Select(r => new
                {
                    r.SN,
                    r.OrganizationName,
                    r.Acc_Head,
                    r.LoanNo,
                    r.Balance,
                    r.OverduePrincipal,
                    r.Principal,
                    r.Interest,
                    r.Fine,
                    r.PaymentDate,
                    r.NetTotal,
                })));
            api.MapGet("installments/next", (string branchId, string memberId, string date, Store store) =>
                Result<List<NextInstallmentResponse>>.Success(Next(store, memberId, branchId)));
            api.MapGet("installments/next/export", (string branchId, string memberId, string date, Store store) =>
                SharedApi.Excel(Next(store, memberId, branchId)));
            api.MapGet("loanlist/unified", (string memberId, string fromDate, string toDate, Store store) =>
            {
                if (!DateTime.TryParse(fromDate, EnUs, DateTimeStyles.None, out var from) || !DateTime.TryParse(toDate, EnUs, DateTimeStyles.None, out var to))
                {
                    return Result<UnifiedLoanPaymentStatementResponse>.Fail("From and To dates must be M/dd/yyyy.");
                }
                lock (store.Sync)
                {
                    return Result<UnifiedLoanPaymentStatementResponse>.Success(Statement(store, memberId, from.Date, to.Date));
                }
            });
        }

        /// <summary>
        /// The member's dues on the operating date, one row per running loan in priority order:
        /// this month's principal (never more than the balance left after the overdue principal),
        /// a month's interest on the balance plus the overdue interest, the rebate of the loan
        /// product on that interest, the overdue principal and the fine. An unknown member has none.
        /// </summary>
        public static List<CurrentInstallmentList> CurrentDues(Store store, string memberId)
        {
            var member = store.Member(memberId);
            if (member == null)
            {
                return new List<CurrentInstallmentList>();
            }
            var (year, month) = BsMonth(store.OperatingDate);
            var daysToMonthEnd = (MonthEnd(year, month) - store.OperatingDate).Days + 1;
            var branchName = store.Branches.FirstOrDefault(b => b.Id == member.BranchId)?.Name;
            return RunningLoans(store, memberId).Select((loan, i) =>
            {
                var interest = MonthInterest(loan.Balance, loan.Rate) + loan.OverdueInterest;
                var rebatePercent = store.InterestRates.FirstOrDefault(r => r.ProductName == loan.LoanType)?.RebatePercent ?? 0;
                var row = new CurrentInstallmentList
                {
                    SN = i + 1,
                    OrganizationName = branchName,
                    Acc_Head = loan.LoanType,
                    LoanNo = loan.LoanNo,
                    Balance = loan.Balance,
                    OverduePrincipal = loan.OverduePrincipal,
                    Principal = MonthPrincipal(loan),
                    Interest = interest,
                    Fine = loan.Fine,
                    Rebate = Math.Round(interest * rebatePercent / 100, 2),
                    InterestUptoMonthend = Math.Round(loan.Balance * loan.Rate / 100 * daysToMonthEnd / 365, 2),
                    priority = loan.Priority,
                    PaymentDate = $"{year:D4}/{month:D2}/{loan.DueDay:D2}",
                };
                row.NetTotal = row.Principal + row.Interest + row.OverduePrincipal + row.Fine;
                return row;
            }).ToList();
        }

        private static List<CurrentInstallmentList> Current(Store store, string memberId, string branchId)
        {
            lock (store.Sync)
            {
                return InBranch(store, memberId, branchId) ? CurrentDues(store, memberId) : new List<CurrentInstallmentList>();
            }
        }

        /// <summary>
        /// Next month's dues: the balance left once this month's dues are paid gives next month's
        /// principal and interest; the overdue amounts and the fine stay as they are today.
        /// </summary>
        private static List<NextInstallmentResponse> Next(Store store, string memberId, string branchId)
        {
            lock (store.Sync)
            {
                if (!InBranch(store, memberId, branchId))
                {
                    return new List<NextInstallmentResponse>();
                }
                var branchName = store.Branches.FirstOrDefault(b => b.Id == store.Member(memberId).BranchId)?.Name;
                return RunningLoans(store, memberId).Select((loan, i) =>
                {
                    var thisPrincipal = MonthPrincipal(loan);
                    var thisInterest = MonthInterest(loan.Balance, loan.Rate);
                    var remaining = loan.Balance - loan.OverduePrincipal - thisPrincipal;
                    var nextPrincipal = Math.Min(loan.MonthlyPrincipal, remaining);
                    var nextInterest = MonthInterest(remaining, loan.Rate);
                    return new NextInstallmentResponse
                    {
                        SN = i + 1,
                        OrganizationName = branchName,
                        LoanNo = loan.LoanNo,
                        LoanType = loan.LoanType,
                        FINE = loan.Fine,
                        Next_month_Total_Principal = nextPrincipal,
                        Next_month_Total_Interest = nextInterest,
                        Next_month_TotalPay = nextPrincipal + nextInterest,
                        GrandTotalWithDue = nextPrincipal + nextInterest + loan.OverduePrincipal + loan.OverdueInterest + loan.Fine,
                        This_month_Total_Principal = thisPrincipal,
                        This_month_Total_Interest = thisInterest,
                        This_month_TotalPay = thisPrincipal + thisInterest,
                        DueFine = loan.Fine,
                        DueInterest = loan.OverdueInterest,
                        DuePrinciple = loan.OverduePrincipal,
                        ApprovedAmount = loan.ApprovedAmount,
                        Total_Issued_Amt = loan.IssuedAmount,
                        OutstandingBalance = loan.Balance,
                        NetTotal = nextInterest + nextPrincipal + loan.Fine,
                    };
                }).ToList();
            }
        }

        /// <summary>
        /// The member's receipts dated from <paramref name="from"/> to <paramref name="to"/>: per loan
        /// the sums with the balance before and after them and the loan's next installment; the
        /// amounts per payment mode; per saving account the amount taken and its balance after the
        /// last payment; and every receipt.
        /// </summary>
        private static UnifiedLoanPaymentStatementResponse Statement(Store store, string memberId, DateTime from, DateTime to)
        {
            var loans = store.Installments.Loans.Where(l => l.MemberId == memberId).ToDictionary(l => l.LoanNo);
            var receipts = store.Installments.Receipts
                .Where(r => loans.ContainsKey(r.LoanNo) && store.Day(r.Day) >= from && store.Day(r.Day) <= to)
                .OrderBy(r => r.Day)
                .ToList();
            var response = new UnifiedLoanPaymentStatementResponse();
            response.ReceiptDetails = receipts.GroupBy(r => r.LoanNo).Select((paid, i) =>
            {
                var loan = loans[paid.Key];
                var firstDay = paid.Min(r => r.Day);
                var lastDay = paid.Max(r => r.Day);
                var previousBalance = loan.Balance + store.Installments.Receipts.Where(r => r.LoanNo == loan.LoanNo && r.Day >= firstDay).Sum(r => r.Principal);
                var remaining = previousBalance - paid.Sum(r => r.Principal);
                var (year, month) = BsMonth(store.Day(lastDay));
                var (nextYear, nextMonth) = month == 12 ? (year + 1, 1) : (year, month + 1);
                return new ReceiptDetails
                {
                    SNO = i + 1,
                    LoanNo = loan.LoanNo,
                    LoanType = loan.LoanType,
                    PreviousBalance = previousBalance,
                    Rate = loan.Rate,
                    Principal = paid.Sum(r => r.Principal),
                    Interest = paid.Sum(r => r.Interest),
                    Fine = paid.Sum(r => r.Fine),
                    rebate = paid.Sum(r => r.Rebate),
                    TotalCollected = paid.Sum(Amount),
                    RemainingBalance = remaining,
                    NextPrincipal = Math.Min(loan.MonthlyPrincipal, remaining),
                    NextInterest = MonthInterest(remaining, loan.Rate),
                    NextpayMentDate = $"{nextYear:D4}-{nextMonth:D2}-{loan.DueDay:D2}",
                };
            }).ToList();
            response.SavingDetails = receipts.GroupBy(r => r.PaymentMode)
                .Select(mode => new SavingDetails { PaymentMode = mode.Key, Amount = mode.Sum(Amount) })
                .ToList();
            response.BankDetails = receipts.Where(r => !string.IsNullOrEmpty(r.SavingAccount)).GroupBy(r => r.SavingAccount)
                .Select(account => new BankDetails
                {
                    PaymentMode = account.Key,
                    Amount = account.Sum(Amount),
                    Balance = account.Last().SavingBalance.ToString("0.00", CultureInfo.InvariantCulture),
                })
                .ToList();
            response.LoanReceipt = receipts.Select((r, i) => new LoanReceipt
            {
                SNO = i + 1,
                LoanType = loans[r.LoanNo].LoanType,
                LoanNo = r.LoanNo,
                PaymentDate = ConvertNE.ConvertEToNWithDash(store.Day(r.Day)),
                Amount = Amount(r),
            }).ToList();
            return response;
        }

        /// <summary>No member, or a branch given that is not the member's, means no dues.</summary>
        private static bool InBranch(Store store, string memberId, string branchId)
        {
            var member = store.Member(memberId);
            return member != null && (string.IsNullOrEmpty(branchId) || branchId == "-1" || branchId == member.BranchId.ToString());
        }

        private static IEnumerable<InstallmentLoanRow> RunningLoans(Store store, string memberId) =>
            store.Installments.Loans.Where(l => l.MemberId == memberId && l.Balance > 0).OrderBy(l => l.Priority);

        private static decimal MonthPrincipal(InstallmentLoanRow loan) => Math.Min(loan.MonthlyPrincipal, loan.Balance - loan.OverduePrincipal);

        private static decimal MonthInterest(decimal balance, decimal rate) => Math.Round(balance * rate / 1200, 2);

        private static decimal Amount(LoanReceiptRow receipt) => receipt.Principal + receipt.Interest + receipt.Fine - receipt.Rebate;

        private static (int Year, int Month) BsMonth(DateTime date)
        {
            var parts = ConvertNE.ConvertEToNWithDash(date).Split('-');
            return (int.Parse(parts[0]), int.Parse(parts[1]));
        }

        private static DateTime MonthEnd(int year, int month) => DateTime.ParseExact(ConvertNE.GetMonthClosing(year, month), "M/dd/yyyy", CultureInfo.InvariantCulture);
    }
}
