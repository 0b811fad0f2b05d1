/*
 * Holds one saving payment line as a mode and a decimal amount.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class SavingDetails
    {
        public string PaymentMode { get; set; }

        public decimal Amount { get; set; }
    }
}
