/*
 * Holds one amount taken from a saving account.
 */
namespace SelviNex.Application.Responses.LoanPaymentRequest
{
    public class PaymentFromSavingResponseModel
    {
        public string AccountNumber { get; set; }

        public decimal Amount { get; set; }
    }
}
