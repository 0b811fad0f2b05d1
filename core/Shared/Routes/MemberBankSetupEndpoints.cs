/*
 * Defines the bank detail API paths.
 */
namespace SelviNex.Shared.Routes
{
    public static class MemberBankSetupEndpoints
    {
        public const string BankList = "api/bankdetails/banks";

        public const string CheckBankValidity = "api/bankdetails/validate";

        public const string MemberBankDetails = "api/bankdetails/member";

        /// <summary>
        /// StaticVariable places the name as the last segment of the path.
        /// </summary>
        public static string StaticVariable(string name) => $"api/staticvariable/{name}";
    }
}
