namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of recovery slips: the recovery receipts (bills) members paid.</summary>
    public class RecoverySlipsData
    {
        public List<BillRow> Bills { get; set; } = new List<BillRow>();
    }

    /// <summary>One receipt: the loans it paid and the saving deposits it made, all in one payment.</summary>
    public class BillRow
    {
        public string BillNo { get; set; }

        public string MemberId { get; set; }

        /// <summary>Receipt date as a day offset from the operating date.</summary>
        public int Day { get; set; }

        public string PaymentMode { get; set; }

        public List<BillLoanRow> Loans { get; set; } = new List<BillLoanRow>();

        public List<BillDepositRow> Deposits { get; set; } = new List<BillDepositRow>();

        /// <summary>The whole payment: what each loan took (principal, interest and fine less rebate) and the deposits.</summary>
        public decimal Amount => Loans.Sum(l => l.Collected) + Deposits.Sum(d => d.Amount);
    }

    public class BillLoanRow
    {
        public string LoanNo { get; set; }

        public string LoanType { get; set; }

        public decimal PreviousBalance { get; set; }

        public decimal Principal { get; set; }

        public decimal Interest { get; set; }

        public decimal Rate { get; set; }

        public decimal Fine { get; set; }

        public decimal Rebate { get; set; }

        public decimal NextPrincipal { get; set; }

        public decimal NextInterest { get; set; }

        /// <summary>Next payment date as a day offset from the operating date.</summary>
        public int NextPaymentDay { get; set; }

        public decimal RemainingBalance => PreviousBalance - Principal;

        public decimal Collected => Principal + Interest + Fine - Rebate;
    }

    public class BillDepositRow
    {
        public string AccountNo { get; set; }

        public decimal Amount { get; set; }
    }
}
