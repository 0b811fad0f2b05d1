using SelviNex.Application.Responses.LoanPaymentRequest;
using SelviNex.Application.Responses.Priority;

namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of loan payment requests.</summary>
    public class LoanPaymentRequestsData
    {
        /// <summary>The account heads (the loan products the current installments carry as Acc_Head) in the order they are settled.</summary>
        public List<PriorityResponseModel> Priorities { get; set; } = new List<PriorityResponseModel>();

        public List<LoanPaymentRequestRow> Requests { get; set; } = new List<LoanPaymentRequestRow>();
    }

    /// <summary>
    /// A member's request to pay loan dues, with how it is paid: cash, cheque or voucher rows (and
    /// the bank deposits behind them), or amounts taken from saving accounts. Days are offsets from
    /// the operating date; receipt files are served under /receipts/.
    /// </summary>
    public class LoanPaymentRequestRow
    {
        public int Id { get; set; }

        public string MemberId { get; set; }

        /// <summary>1 pending, 2 approved, 3 rejected.</summary>
        public int StatusId { get; set; }

        public int DepositDay { get; set; }

        /// <summary>Time of day of the request, "HH:mm".</summary>
        public string RequestedTime { get; set; }

        public int? ApprovedDay { get; set; }

        public string ApprovedTime { get; set; }

        public string VoucherNo { get; set; }

        public string DepositPurpose { get; set; }

        public string ReceiptFile { get; set; }

        public List<PaymentDetailsResponse> Payments { get; set; } = new List<PaymentDetailsResponse>();

        public List<LoanBankingRow> Banking { get; set; } = new List<LoanBankingRow>();

        public List<PaymentFromSavingResponseModel> Savings { get; set; } = new List<PaymentFromSavingResponseModel>();
    }

    public class LoanBankingRow
    {
        public string BankName { get; set; }

        public decimal Amount { get; set; }

        public string ReceiptFile { get; set; }
    }
}
