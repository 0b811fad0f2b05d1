/*
 * Builds the installment and unified statement paths with query strings. Each public method passes
 * its arguments as name-and-value pairs to Query, which escapes each value and joins the pairs
 * with "&" in the order given. So the argument order of a method sets the order of its query
 * parameters.
 */
namespace SelviNex.Shared.Routes
{
    public static class InstallmentEndpoints
    {
        /// <summary>
        /// For example, CurrentInstallment("M1", "2081/05/07", null) gives
        /// "api/installments/current?memberId=M1&amp;date=2081%2F05%2F07&amp;branchId=". A null
        /// value becomes an empty parameter rather than being dropped.
        /// </summary>
        public static string CurrentInstallment(string memberId, string date, string branchId) => $"api/installments/current?{Query(("memberId", memberId), ("date", date), ("branchId", branchId))}";

        public static string ExportCurrentInstallment(string memberId, string date, string branchId) => $"api/installments/current/export?{Query(("memberId", memberId), ("date", date), ("branchId", branchId))}";

        /// <summary>
        /// The next-installment methods take branchId first, unlike the current-installment ones.
        /// Since the arguments are positional strings, swapping them compiles fine but sends the
        /// wrong values.
        /// </summary>
        public static string NextInstallment(string branchId, string memberId, string date) => $"api/installments/next?{Query(("branchId", branchId), ("memberId", memberId), ("date", date))}";

        public static string ExportNextInstallment(string branchId, string memberId, string date) => $"api/installments/next/export?{Query(("branchId", branchId), ("memberId", memberId), ("date", date))}";

        public static string UnifiedLoanPaymentStatement(string memberId, string fromDate, string toDate) => $"api/loanlist/unified?{Query(("memberId", memberId), ("fromDate", fromDate), ("toDate", toDate))}";

        /// <summary>
        /// Uri.EscapeDataString also encodes "/", "&amp;" and "=", so a value cannot break the
        /// query apart. A null value is turned into "" first, because EscapeDataString does not
        /// accept null.
        /// </summary>
        private static string Query(params (string Name, string Value)[] parameters)
        {
            return string.Join("&", parameters.Select(p => $"{p.Name}={Uri.EscapeDataString(p.Value ?? string.Empty)}"));
        }
    }
}
