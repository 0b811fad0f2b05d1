namespace SelviNex.Application.Requests.LoanRequestModel
{
    /// <summary>
    /// Filter of the loan payment requests: StatusId and BranchId -1 mean all; MemberId null, ""
    /// or "-1" means any member; FromDate and ToDate bound the deposit date, both inclusive.
    /// </summary>
    public class LoanPaymentRequestModel
    {
        public int StatusId { get; set; }

        public int BranchId { get; set; }

        public string MemberId { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }
    }
}
