/*
 * Holds one loan in a member's loan list.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class LoanListResponse
    {
        public int SN { get; set; }

        /// <summary>
        /// Spelled LaonType, so anything binding by name must use this spelling.
        /// </summary>
        public string LaonType { get; set; }

        public string LoanNo { get; set; }

        public decimal ApprovedAmt { get; set; }

        public decimal RemainingAmt { get; set; }

        public decimal RevolvingApproveAmount { get; set; }

        /// <summary>
        /// The three dates are nullable, so a row can lack any of them without a placeholder value.
        /// </summary>
        public DateTime? Date { get; set; }

        public DateTime? IssueDate { get; set; }

        public DateTime? MaturityDate { get; set; }
    }
}
