/*
 * Pairs a decimal amount with a bool flag.
 */
namespace SelviNex.Application.Responses.MorePaymentDetailsResponseModel
{
    public class MorePaymentDetailsResponseModel
    {
        public decimal Amount { get; set; }

        public bool IsChecked { get; set; }
    }
}
