/*
 * Builds the paths shared across features.
 */
namespace SelviNex.Shared.Routes
{
    public static class SharedEndpoints
    {
        public static string DayCloseLogs(string branchId) => $"api/validatedaycloselogs/{branchId}";

        public static string TableSetup(string tableName) => $"api/tablesetup/{tableName}";

        /// <summary>
        /// Takes an int branch id, so MembersByBranch(4) gives "api/clientinfo/members/4".
        /// </summary>
        public static string MembersByBranch(int branchId) => $"api/clientinfo/members/{branchId}";

        public const string InterestRate = "api/loanlist/interestrate";

        /// <summary>
        /// Concatenated from InterestRate at compile time, so it stays
        /// "api/loanlist/interestrate/export" for as long as the base path is unchanged.
        /// </summary>
        public const string ExportInterestRate = InterestRate + "/export";
    }
}
