/*
 * Holds one bank payment line. Amount is a decimal, but Balance is text.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class BankDetails
    {
        public string PaymentMode { get; set; }

        public decimal Amount { get; set; }

        public string Balance { get; set; }
    }
}
