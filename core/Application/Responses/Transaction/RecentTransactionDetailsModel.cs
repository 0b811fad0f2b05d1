/*
 * Holds the details of one transaction.
 */
namespace SelviNex.Application.Responses.Transaction
{
    public class RecentTransactionDetailsModel
    {
        public string PaymentMode { get; set; }

        public decimal AMOUNT { get; set; }

        public string RECEIPTDATE { get; set; }

        /// <summary>
        /// Both lists start empty, so a transaction with no loan or account lines still returns
        /// usable lists.
        /// </summary>
        public List<RecentTransactionLoanDetail> TransactionDetails { get; set; } = new();

        public List<RecentTransactionAccountDetail> accountDetail { get; set; } = new();
    }
}
