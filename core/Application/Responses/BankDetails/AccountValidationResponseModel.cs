/*
 * Returns the account details found for an account check, together with how closely the name
 * matched.
 */
namespace SelviNex.Application.Responses.BankDetails
{
    public class AccountValidationResponseModel
    {
        /// <summary>
        /// A decimal with no range enforced here, so its scale depends on whoever fills it.
        /// </summary>
        public decimal NameMatchPercentage { get; set; }

        public string AccountNumber { get; set; }

        public string MobileNumber { get; set; }

        public string AccountName { get; set; }
    }
}
