namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of loan accounts.</summary>
    public class LoanAccountsData
    {
        public List<LoanRow> Loans { get; set; } = new List<LoanRow>();
    }

    /// <summary>
    /// One loan of a member. Days are offsets from the operating date. The issued amount, the
    /// outstanding amount, the statement and the projection are worked out from the disbursements
    /// and repayments; the interest rate is the one of the loan type's product.
    /// </summary>
    public class LoanRow
    {
        public string LoanNo { get; set; }

        public string MemberId { get; set; }

        public string LoanType { get; set; }

        public decimal ApprovedAmt { get; set; }

        public int IssueDay { get; set; }

        public int MaturityDay { get; set; }

        public List<DisbursmentRow> Disbursments { get; set; } = new List<DisbursmentRow>();

        public List<RepaymentRow> Repayments { get; set; } = new List<RepaymentRow>();
    }

    public class DisbursmentRow
    {
        public int Day { get; set; }

        public decimal Amount { get; set; }

        /// <summary>The day repayment of this amount starts.</summary>
        public int StartDay { get; set; }
    }

    public class RepaymentRow
    {
        public int Day { get; set; }

        /// <summary>The day the payment counts from; the payment day when not given.</summary>
        public int? ValueDay { get; set; }

        public decimal Principal { get; set; }

        public decimal Interest { get; set; }

        public decimal Fine { get; set; }

        public decimal Rebate { get; set; }

        public decimal Others { get; set; }
    }
}
