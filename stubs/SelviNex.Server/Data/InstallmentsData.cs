namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of installments: the members' running loans and their receipts.</summary>
    public class InstallmentsData
    {
        public List<InstallmentLoanRow> Loans { get; set; } = new List<InstallmentLoanRow>();

        public List<LoanReceiptRow> Receipts { get; set; } = new List<LoanReceiptRow>();
    }

    /// <summary>A loan as it stands on the operating date. LoanType is a product name of the interest rates.</summary>
    public class InstallmentLoanRow
    {
        public string LoanNo { get; set; }

        public string MemberId { get; set; }

        public string LoanType { get; set; }

        /// <summary>Order in which a payment is spread over the member's loans (1 first).</summary>
        public int Priority { get; set; }

        public decimal ApprovedAmount { get; set; }

        public decimal IssuedAmount { get; set; }

        /// <summary>Outstanding principal, overdue principal included.</summary>
        public decimal Balance { get; set; }

        /// <summary>Yearly interest rate in percent.</summary>
        public decimal Rate { get; set; }

        /// <summary>Principal of one monthly installment.</summary>
        public decimal MonthlyPrincipal { get; set; }

        public decimal OverduePrincipal { get; set; }

        public decimal OverdueInterest { get; set; }

        public decimal Fine { get; set; }

        /// <summary>BS day of the month the installment falls due (1-29).</summary>
        public int DueDay { get; set; }
    }

    /// <summary>
    /// One loan payment. Day is the offset from the operating date. A payment taken from a saving
    /// account names it and the account's balance after the payment.
    /// </summary>
    public class LoanReceiptRow
    {
        public string LoanNo { get; set; }

        public int Day { get; set; }

        public decimal Principal { get; set; }

        public decimal Interest { get; set; }

        public decimal Fine { get; set; }

        public decimal Rebate { get; set; }

        public string PaymentMode { get; set; }

        public string SavingAccount { get; set; }

        public decimal SavingBalance { get; set; }
    }
}
