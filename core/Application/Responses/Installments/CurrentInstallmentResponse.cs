/*
 * Wraps the list of current installment rows.
 */
namespace SelviNex.Application.Responses.Installments
{
    public class CurrentInstallmentResponse
    {
        /// <summary>
        /// Initialised to an empty list, so a new response has no rows instead of a null list.
        /// </summary>
        public List<CurrentInstallmentList> CurrentInstallmentList { get; set; } = new();
    }
}
