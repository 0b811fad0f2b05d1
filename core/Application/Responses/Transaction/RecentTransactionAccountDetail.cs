/*
 * Holds one account with its balance inside a transaction's details.
 */
namespace SelviNex.Application.Responses.Transaction
{
    public class RecentTransactionAccountDetail
    {
        public int SN { get; set; }

        public string AccountNo { get; set; }

        public decimal BALANCE { get; set; }
    }
}
