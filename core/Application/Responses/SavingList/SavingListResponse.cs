/*
 * Holds one saving account row in a member's list.
 */
namespace SelviNex.Application.Responses.SavingList
{
    public class SavingListResponse
    {
        public int SN { get; set; }

        public string AccType { get; set; }

        public string AccountNo { get; set; }

        /// <summary>
        /// Balance, MinimumBalance and Interest are decimals, so they compare without float
        /// rounding.
        /// </summary>
        public decimal Balance { get; set; }

        public decimal MinimumBalance { get; set; }

        public decimal Interest { get; set; }
    }
}
