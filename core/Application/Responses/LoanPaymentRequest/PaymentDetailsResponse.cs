/*
 * Holds one payment line with its type, amount, bank and a single field for either a cheque number
 * or a voucher number.
 */
namespace SelviNex.Application.Responses.LoanPaymentRequest
{
    public class PaymentDetailsResponse
    {
        public string PaymentType { get; set; }

        public decimal Amount { get; set; }

        public string ChequeNoOrVoucherNo { get; set; }

        public string BankName { get; set; }
    }
}
