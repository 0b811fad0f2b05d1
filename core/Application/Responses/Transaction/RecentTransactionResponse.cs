/*
 * Holds one row in the recent transaction list.
 */
namespace SelviNex.Application.Responses.Transaction
{
    public class RecentTransactionResponse
    {
        public int SN { get; set; }

        /// <summary>
        /// The date is kept as text, so it is shown in whatever format the producer wrote.
        /// </summary>
        public string Date { get; set; }

        public string MemberId { get; set; }

        public string BillNo { get; set; }

        public string Name { get; set; }
    }
}
