/*
 * Lists one product's interest rate and rebate percent as decimals.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class InterestRateResponse
    {
        public int SN { get; set; }

        public string ProductName { get; set; }

        public decimal InterestRate { get; set; }

        public decimal RebatePercent { get; set; }
    }
}
