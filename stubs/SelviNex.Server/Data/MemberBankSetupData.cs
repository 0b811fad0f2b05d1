using SelviNex.Application.Requests.MemberBank;
using SelviNex.Application.Responses.BankDetails;
using SelviNex.Application.Responses.StaticVariable;

namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of member bank setup.</summary>
    public class MemberBankSetupData
    {
        public List<GetBankList> Banks { get; set; } = new List<GetBankList>();

        /// <summary>The accounts the bank-account validation service would know, by bank code.</summary>
        public List<BankAccountRow> BankAccounts { get; set; } = new List<BankAccountRow>();

        public List<MemberBankDetailsRequest> MemberBanks { get; set; } = new List<MemberBankDetailsRequest>();

        public List<StaticVariableResponse> Settings { get; set; } = new List<StaticVariableResponse>();
    }

    public class BankAccountRow
    {
        public string BankCode { get; set; }

        public string AccountNumber { get; set; }

        public string AccountName { get; set; }

        public string MobileNumber { get; set; }
    }
}
