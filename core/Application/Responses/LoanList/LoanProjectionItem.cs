/*
 * Holds one scheduled line of a loan projection, with its amounts split into parts.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class LoanProjectionItem
    {
        public int Sn { get; set; }

        /// <summary>
        /// Both dates are text, so the projection's date format is set by the producer.
        /// </summary>
        public string PaymentDate { get; set; }

        public string PayDate { get; set; }

        public decimal EmiAmt { get; set; }

        public decimal IntAmt { get; set; }

        public decimal PReduction { get; set; }

        public decimal Due { get; set; }
    }
}
