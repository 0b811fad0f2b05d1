/*
 * Builds the saving list paths. Each value goes through Escape, and each export path takes the
 * same parameters as its list counterpart.
 */
namespace SelviNex.Shared.Routes
{
    public static class SavingListEndpoints
    {
        public static string GetById(string memberId, string branchId) => $"api/savinglist?memberId={Escape(memberId)}&branchId={Escape(branchId)}";

        public static string Export(string memberId, string branchId) => $"api/savinglist/export?memberId={Escape(memberId)}&branchId={Escape(branchId)}";

        /// <summary>
        /// For example, Statement("S 1", "a", "b") gives
        /// "api/savinglist/statement?accountNo=S%201&amp;fromDate=a&amp;toDate=b".
        /// </summary>
        public static string Statement(string accountNo, string fromDate, string toDate) => $"api/savinglist/statement?accountNo={Escape(accountNo)}&fromDate={Escape(fromDate)}&toDate={Escape(toDate)}";

        public static string ExportStatement(string accountNo, string fromDate, string toDate) => $"api/savinglist/statement/export?accountNo={Escape(accountNo)}&fromDate={Escape(fromDate)}&toDate={Escape(toDate)}";

        /// <summary>
        /// Turns null into "" before escaping, because Uri.EscapeDataString does not accept null.
        /// </summary>
        private static string Escape(string value) => Uri.EscapeDataString(value ?? string.Empty);
    }
}
