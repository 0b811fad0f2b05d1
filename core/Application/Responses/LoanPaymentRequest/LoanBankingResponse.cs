/*
 * Holds one banking payment with a bank name, an amount and an image path.
 */
namespace SelviNex.Application.Responses.LoanPaymentRequest
{
    public class LoanBankingResponse
    {
        public string BankName { get; set; }

        public decimal Amount { get; set; }

        public string ImagePath { get; set; }
    }
}
