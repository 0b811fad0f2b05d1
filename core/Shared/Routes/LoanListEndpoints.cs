/*
 * Builds the loan list paths. Each value is escaped, and null becomes "", so GetById(null, "3")
 * gives "api/loanlist?memberId=&branchId=3".
 */
namespace SelviNex.Shared.Routes
{
    public static class LoanListEndpoints
    {
        public static string GetById(string memberId, string branchId) => $"api/loanlist?memberId={Uri.EscapeDataString(memberId ?? string.Empty)}&branchId={Uri.EscapeDataString(branchId ?? string.Empty)}";

        public static string Export(string memberId, string branchId) => $"api/loanlist/export?memberId={Uri.EscapeDataString(memberId ?? string.Empty)}&branchId={Uri.EscapeDataString(branchId ?? string.Empty)}";

        /// <summary>
        /// Escaping the loan number keeps it in one path segment: "L/1" becomes "L%2F1".
        /// </summary>
        public static string Statement(string loanNo) => $"api/loanlist/statement/{Uri.EscapeDataString(loanNo ?? string.Empty)}";

        /// <summary>
        /// Each export path is its base path plus "/export". For example, ExportStatement("L/1")
        /// gives "api/loanlist/statement/L%2F1/export", so both stay in step.
        /// </summary>
        public static string ExportStatement(string loanNo) => $"{Statement(loanNo)}/export";

        public static string Projection(string loanNo) => $"api/loanlist/projection/{Uri.EscapeDataString(loanNo ?? string.Empty)}";

        public static string ExportProjection(string loanNo) => $"{Projection(loanNo)}/export";

        public static string Disbursment(string loanNo) => $"api/loanlist/disbursment/{Uri.EscapeDataString(loanNo ?? string.Empty)}";

        public static string ExportDisbursment(string loanNo) => $"{Disbursment(loanNo)}/export";
    }
}
