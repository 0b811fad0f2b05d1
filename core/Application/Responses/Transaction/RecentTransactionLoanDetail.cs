/*
 * Holds one loan's part in a transaction.
 */
namespace SelviNex.Application.Responses.Transaction
{
    public class RecentTransactionLoanDetail
    {
        /// <summary>
        /// Spelled Loanno, unlike LoanNo in ReceiptDetails, so a by-name map between the two would
        /// not pair this field.
        /// </summary>
        public string Loanno { get; set; }

        public string LoanType { get; set; }

        public decimal PreviousBalance { get; set; }

        public decimal Principal { get; set; }

        public decimal Interest { get; set; }

        public decimal Rate { get; set; }

        public decimal Fine { get; set; }

        public decimal rebate { get; set; }

        public decimal RemainingBalance { get; set; }

        public decimal NextPrincipal { get; set; }

        public decimal NextInterest { get; set; }

        /// <summary>
        /// The next payment date is text, while all the amounts above are decimal.
        /// </summary>
        public string NextPaymentDate { get; set; }
    }
}
