/*
 * Wraps the projection lines, starting from an empty list rather than null.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class LoanProjectionResponseModel
    {
        public List<LoanProjectionItem> loanProjectionList { get; set; } = new();
    }
}
