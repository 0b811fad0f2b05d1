/*
 * Builds the recent transaction paths. The list and export paths share one Query helper, so they
 * always send the same three parameters in the same order.
 */
namespace SelviNex.Shared.Routes
{
    public static class RecentTransactionEndpoints
    {
        public static string GetRecentTransaction(string memberId, string fromDate, string toDate) => $"api/recenttransaction?{Query(memberId, fromDate, toDate)}";

        public static string Export(string memberId, string fromDate, string toDate) => $"api/recenttransaction/export?{Query(memberId, fromDate, toDate)}";

        /// <summary>
        /// The bill number is escaped into one path segment, and null becomes "".
        /// </summary>
        public static string Details(string billNo) => $"api/recenttransaction/{Uri.EscapeDataString(billNo ?? string.Empty)}";

        /// <summary>
        /// Each value is escaped, and null becomes "". For example, Query("M1", null, "2081/05/07")
        /// gives "memberId=M1&amp;fromDate=&amp;toDate=2081%2F05%2F07".
        /// </summary>
        private static string Query(string memberId, string fromDate, string toDate) =>
            $"memberId={Uri.EscapeDataString(memberId ?? string.Empty)}&fromDate={Uri.EscapeDataString(fromDate ?? string.Empty)}&toDate={Uri.EscapeDataString(toDate ?? string.Empty)}";
    }
}
