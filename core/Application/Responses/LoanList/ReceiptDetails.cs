/*
 * Holds one loan's line on a receipt. It carries the same figures as RecentTransactionLoanDetail,
 * but the names LoanNo and NextpayMentDate differ from Loanno and NextPaymentDate there. A by-name
 * map between the two would not pair those fields.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class ReceiptDetails
    {
        public int SNO { get; set; }

        public string LoanNo { get; set; }

        public string LoanType { get; set; }

        public decimal PreviousBalance { get; set; }

        public decimal Rate { get; set; }

        public decimal Principal { get; set; }

        public decimal Interest { get; set; }

        public decimal Fine { get; set; }

        public decimal rebate { get; set; }

        public decimal TotalCollected { get; set; }

        /// <summary>
        /// The amounts are decimal, but the next payment date below is text.
        /// </summary>
        public decimal RemainingBalance { get; set; }

        public decimal NextPrincipal { get; set; }

        public decimal NextInterest { get; set; }

        public string NextpayMentDate { get; set; }
    }
}
