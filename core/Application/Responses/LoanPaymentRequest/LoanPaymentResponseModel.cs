namespace SelviNex.Application.Responses.LoanPaymentRequest
{
    /// <summary>
    /// One loan payment request as listed. SN is numbered by the server; RequestedDateTime and
    /// ApprovedDate are display text; ImagePath is null when there is no receipt; VoucherNo is set
    /// once the request is approved.
    /// </summary>
    public class LoanPaymentResponseModel
    {
        public int Id { get; set; }

        public int SN { get; set; }

        public string MemberId { get; set; }

        public string MemberName { get; set; }

        public string FullMemberName { get; set; }

        public int BranchId { get; set; }

        public string BranchName { get; set; }

        public int StatusId { get; set; }

        public string Status { get; set; }

        public DateTime DepositDate { get; set; }

        public string RequestedDateTime { get; set; }

        public string ApprovedDate { get; set; }

        public decimal RequestedAmount { get; set; }

        public decimal Amount { get; set; }

        public decimal SavingAmount { get; set; }

        public string DepositPurpose { get; set; }

        public string BankName { get; set; }

        public string ImagePath { get; set; }

        public string VoucherNo { get; set; }

        public string PaidUnPaid { get; set; }

        public bool IsChecked { get; set; }
    }
}
