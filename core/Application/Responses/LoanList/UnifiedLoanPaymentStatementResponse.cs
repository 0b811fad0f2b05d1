/*
 * Combines the four parts of a unified loan payment statement.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class UnifiedLoanPaymentStatementResponse
    {
        /// <summary>
        /// Each list starts empty, so a consumer can iterate any part without a null check.
        /// </summary>
        public List<ReceiptDetails> ReceiptDetails { get; set; } = new();

        public List<SavingDetails> SavingDetails { get; set; } = new();

        public List<BankDetails> BankDetails { get; set; } = new();

        public List<LoanReceipt> LoanReceipt { get; set; } = new();
    }
}
