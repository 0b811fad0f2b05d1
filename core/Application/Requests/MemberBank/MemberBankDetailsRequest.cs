/*
 * Carries one member's bank account details for a branch, including the ConnectIPSBankCode and the
 * bank branch text.
 */
namespace SelviNex.Application.Requests.MemberBank
{
    public class MemberBankDetailsRequest
    {
        public int Id { get; set; }

        public int BranchId { get; set; }

        public string MemberId { get; set; }

        public string ConnectIPSBankCode { get; set; }

        public string AccountHolderName { get; set; }

        public string AccountNumber { get; set; }

        /// <summary>
        /// BankId is the only nullable id here. Id and BranchId are plain ints, so they read 0 when
        /// left unset.
        /// </summary>
        public int? BankId { get; set; }

        public string BankBranch { get; set; }
    }
}
