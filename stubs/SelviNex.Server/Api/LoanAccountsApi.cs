/*
 * Registers GET routes that build, from the in-memory Store, a member's loan list, a loan's dated
 * statement, its monthly repayment projection and its disbursement history. Each of these has an
 * export twin that passes the same rows to SharedApi.Excel. Loans are looked up by number through
 * Loan. For an unknown loan, the data routes return a failed Result and the export routes return
 * an empty list. Outstanding principal is the sum of disbursements minus the principal of every
 * repayment, and it is used both in the list and as the projection's starting balance.
 */
using SelviNex.Application.Requests;
using SelviNex.Application.Responses.LoanList;
using SelviNex.Server.Data;
using SelviNex.Shared.Wrapper;
using System.Globalization;

namespace SelviNex.Server.Api
{
    /// <summary>Routes of loan accounts: a member's loans, their statement, projection and disbursements.</summary>
    public static class LoanAccountsApi
    {
        public static void Map(RouteGroupBuilder api)
        {
            api.MapGet("loanlist", (string memberId, string branchId, Store store) => Result<List<LoanListResponse>>.Success(Loans(memberId, branchId, store)));
            api.MapGet("loanlist/export", (string memberId, string branchId, Store store) => SharedApi.Excel(Loans(memberId, branchId, store) ?? new List<LoanListResponse>()));
            api.MapGet("loanlist/statement/{loanNo}", (string loanNo, Store store) =>
            {
                var loan = Loan(loanNo, store);
                return loan == null ? Result<List<LoanStatementResponse>>.Fail("Loan not found") : Result<List<LoanStatementResponse>>.Success(Statement(loan, store));
            });
            api.MapGet("loanlist/statement/{loanNo}/export", (string loanNo, Store store) =>
            {
                var loan = Loan(loanNo, store);
                return SharedApi.Excel(loan == null ? new List<LoanStatementResponse>() : Statement(loan, store));
            });
            api.MapGet("loanlist/projection/{loanNo}", (string loanNo, Store store) =>
            {
                var loan = Loan(loanNo, store);
                return loan == null ? Result<LoanProjectionResponseModel>.Fail("Loan not found") : Result<LoanProjectionResponseModel>.Success(Projection(loan, store));
            });
            api.MapGet("loanlist/projection/{loanNo}/export", (string loanNo, Store store) =>
            {
                var loan = Loan(loanNo, store);
                return SharedApi.Excel(loan == null ? new List<LoanProjectionItem>() : Projection(loan, store).loanProjectionList);
            });
            api.MapGet("loanlist/disbursment/{loanNo}", (string loanNo, Store store) =>
            {
                var loan = Loan(loanNo, store);
                return loan == null ? Result<List<LoanDisbursmentHistory>>.Fail("Loan not found") : Result<List<LoanDisbursmentHistory>>.Success(Disbursments(loan, store));
            });
            api.MapGet("loanlist/disbursment/{loanNo}/export", (string loanNo, Store store) =>
            {
                var loan = Loan(loanNo, store);
                return SharedApi.Excel(loan == null ? new List<LoanDisbursmentHistory>() : Disbursments(loan, store));
            });
        }

        private static LoanRow Loan(string loanNo, Store store) => store.LoanAccounts.Loans.FirstOrDefault(l => l.LoanNo == loanNo);

        /// <summary>
        /// The member's loans, numbered in order. No member asked for: an empty list. A member with
        /// no loans, or not of that branch: no data (the page reports "Data Not Found").
        /// </summary>
        private static List<LoanListResponse> Loans(string memberId, string branchId, Store store)
        {
            if (string.IsNullOrEmpty(memberId))
            {
                return new List<LoanListResponse>();
            }
            var member = store.Member(memberId);
            if (member == null || (!string.IsNullOrEmpty(branchId) && branchId != member.BranchId.ToString()))
            {
                return null;
            }
            var loans = store.LoanAccounts.Loans.Where(l => l.MemberId == memberId).ToList();
            if (loans.Count == 0)
            {
                return null;
            }
            return loans.Select((loan, i) => new LoanListResponse
            {
                SN = i + 1,
                LaonType = loan.LoanType,
                LoanNo = loan.LoanNo,
                ApprovedAmt = loan.ApprovedAmt,
                RevolvingApproveAmount = Issued(loan),
                RemainingAmt = Issued(loan) - loan.Repayments.Sum(r => r.Principal),
                IssueDate = store.Day(loan.IssueDay),
                MaturityDate = store.Day(loan.MaturityDay),
            }).ToList();
        }

        private static decimal Issued(LoanRow loan) => loan.Disbursments.Sum(d => d.Amount);

        private static List<LoanDisbursmentHistory> Disbursments(LoanRow loan, Store store) =>
            loan.Disbursments.OrderBy(d => d.Day).Select((d, i) => new LoanDisbursmentHistory
            {
                Sn = i + 1,
                PaymentDate = store.Day(d.Day),
                Amount = d.Amount,
                PaymentStartDate = store.Day(d.StartDay),
            }).ToList();

        /// <summary>Disbursements and repayments by date, each with the principal still owed after it.</summary>
        private static List<LoanStatementResponse> Statement(LoanRow loan, Store store)
        {
            var entries = loan.Disbursments.Select(d => (Day: d.Day, ValueDay: d.Day, Particular: "Loan Disbursed", Issued: d.Amount, Repayment: (RepaymentRow)null))
                .Concat(loan.Repayments.Select(r => (Day: r.Day, ValueDay: r.ValueDay ?? r.Day, Particular: "Loan Repayment", Issued: 0m, Repayment: r)))
                .OrderBy(e => e.Day)
                .ThenBy(e => e.Repayment == null ? 0 : 1);
            var rows = new List<LoanStatementResponse>();
            var remaining = 0m;
            foreach (var entry in entries)
            {
                var repayment = entry.Repayment ?? new RepaymentRow();
                remaining += entry.Issued - repayment.Principal;
                rows.Add(new LoanStatementResponse
                {
                    DATE = Date(store.Day(entry.Day)),
                    ValueDate = Date(store.Day(entry.ValueDay)),
                    Particular = entry.Particular,
                    IssuedAmount = Amount(entry.Issued),
                    rebate = Amount(repayment.Rebate),
                    Principal = Amount(repayment.Principal),
                    Interest = Amount(repayment.Interest),
                    Fine = Amount(repayment.Fine),
                    SCharge = Amount(repayment.Others),
                    Balance = Amount(remaining),
                    Remaining = Amount(remaining),
                });
            }
            return rows;
        }

        /// <summary>
        /// The installments still to fall due (one a month from the issue date up to maturity) that
        /// pay off the outstanding amount at the loan type's interest rate: equal installments of
        /// interest plus principal, the last one clearing what is left.
        /// </summary>
        private static LoanProjectionResponseModel Projection(LoanRow loan, Store store)
        {
            var model = new LoanProjectionResponseModel();
            var balance = Issued(loan) - loan.Repayments.Sum(r => r.Principal);
            if (balance <= 0)
            {
                return model;
            }
            var rate = store.InterestRates.FirstOrDefault(r => r.ProductName == loan.LoanType)?.InterestRate ?? 0;
            var issue = store.Day(loan.IssueDay);
            var maturity = store.Day(loan.MaturityDay);
            var dues = Enumerable.Range(1, int.MaxValue - 1).Select(k => issue.AddMonths(k)).TakeWhile(d => d <= maturity).Where(d => d > store.OperatingDate).ToList();
            if (dues.Count == 0)
            {
                // Matured with principal still owed: all of it falls due now.
                dues.Add(store.OperatingDate);
            }
            var monthly = rate / 1200m;
            var installment = monthly == 0
                ? Math.Round(balance / dues.Count, 2)
                : Math.Round(balance * monthly / (1 - (decimal)Math.Pow(1 + (double)monthly, -dues.Count)), 2);
            for (var i = 0; i < dues.Count; i++)
            {
                var interest = Math.Round(balance * monthly, 2);
                var principal = i == dues.Count - 1 ? balance : Math.Min(balance, installment - interest);
                balance -= principal;
                model.loanProjectionList.Add(new LoanProjectionItem
                {
                    Sn = i + 1,
                    PaymentDate = Date(dues[i]),
                    PayDate = Date(i == 0 ? dues[i].AddMonths(-1) : dues[i - 1]),
                    EmiAmt = interest + principal,
                    IntAmt = interest,
                    PReduction = principal,
                    Due = balance,
                });
            }
            return model;
        }

        private static string Date(DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        private static string Amount(decimal amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
