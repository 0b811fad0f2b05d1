/*
 * Holds one loan payment line on a receipt, with its date kept as text.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class LoanReceipt
    {
        public int SNO { get; set; }

        public string LoanType { get; set; }

        public string LoanNo { get; set; }

        public string PaymentDate { get; set; }

        public decimal Amount { get; set; }
    }
}
