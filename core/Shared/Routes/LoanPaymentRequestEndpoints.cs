/*
 * Builds the loan payment request paths and the approval paths. The request paths take int ids,
 * while the approval paths under api/loanpaymentapprove take string ids.
 */
namespace SelviNex.Shared.Routes
{
    public static class LoanPaymentRequestEndpoints
    {
        public const string Search = "api/loanpaymentrequest/search";

        public static string MorePayDetails(int loanReqId) => $"api/loanpaymentrequest/{loanReqId}/morepay";

        /// <summary>
        /// Both numbers go into the path, so Status(7, 2) gives
        /// "api/loanpaymentrequest/7/status/2". The status is a plain int, and the Status enum
        /// declares the values 1 to 3.
        /// </summary>
        public static string Status(int id, int status) => $"api/loanpaymentrequest/{id}/status/{status}";

        public const string Priority = "api/loanpaymentapprove/priority";

        /// <summary>
        /// Each approval path puts the id before its last segment. For example, Approve("12") gives
        /// "api/loanpaymentapprove/12/approve".
        /// </summary>
        public static string PaymentDetails(string id) => $"api/loanpaymentapprove/{id}/payments";

        public static string AmountFromSaving(string id) => $"api/loanpaymentapprove/{id}/saving";

        public static string LoanBanking(string id) => $"api/loanpaymentapprove/{id}/banking";

        public static string SelectedCurrentInstallment(string id) => $"api/loanpaymentapprove/{id}/installments";

        public static string Approve(string id) => $"api/loanpaymentapprove/{id}/approve";
    }
}
