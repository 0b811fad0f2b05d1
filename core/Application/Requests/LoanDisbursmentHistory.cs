/*
 * Describes one disbursement row with its amount and two dates.
 */
namespace SelviNex.Application.Requests
{
    public class LoanDisbursmentHistory
    {
        public int Sn { get; set; }

        /// <summary>
        /// Both dates are non-nullable DateTime, so an unset value is DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime PaymentDate { get; set; }

        public decimal Amount { get; set; }

        public DateTime PaymentStartDate { get; set; }
    }
}
