using SelviNex.Application.Responses.Identity;
using SelviNex.Application.Responses.LoanList;
using SelviNex.Application.Responses.OrgFullDetails;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SelviNex.Server.Data
{
    /// <summary>
    /// The stand-in's data: seed.json read into memory at start. Dates in the seed are day offsets
    /// from the operating date (the server's date at start), so the pages' default ranges find rows.
    /// Posts change this copy only; take <see cref="Sync"/> around them.
    /// </summary>
    public class Store
    {
        [JsonIgnore]
        public object Sync { get; } = new object();

        [JsonIgnore]
        public DateTime OperatingDate { get; private set; }

        /// <summary>Day-close date of each branch, kept in place of the core banking system.</summary>
        [JsonIgnore]
        public Dictionary<int, DateTime> DayClose { get; } = new Dictionary<int, DateTime>();

        public OrgDetailsModel Organisation { get; set; }

        public List<BranchRow> Branches { get; set; } = new List<BranchRow>();

        public List<MemberRow> Members { get; set; } = new List<MemberRow>();

        public List<UserRow> Users { get; set; } = new List<UserRow>();

        /// <summary>Every permission name the pages check; each user holds all but their Denied ones.</summary>
        public List<string> Permissions { get; set; } = new List<string>();

        public List<MenuRow> Menus { get; set; } = new List<MenuRow>();

        public List<InterestRateResponse> InterestRates { get; set; } = new List<InterestRateResponse>();

        public LoanAccountsData LoanAccounts { get; set; } = new LoanAccountsData();

        public SavingAccountsData SavingAccounts { get; set; } = new SavingAccountsData();

        public InstallmentsData Installments { get; set; } = new InstallmentsData();

        public RecoverySlipsData RecoverySlips { get; set; } = new RecoverySlipsData();

        public LoanPaymentRequestsData LoanPaymentRequests { get; set; } = new LoanPaymentRequestsData();

        public ManualActivationData ManualActivation { get; set; } = new ManualActivationData();

        public MemberBankSetupData MemberBankSetup { get; set; } = new MemberBankSetupData();

        public OtpData Otp { get; set; } = new OtpData();

        public static Store Load(string path, DateTime operatingDate)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web));
            // Unspecified, not local: the dates it gives are sent without an offset, as the client compares them.
            store.OperatingDate = DateTime.SpecifyKind(operatingDate.Date, DateTimeKind.Unspecified);
            foreach (var branch in store.Branches)
            {
                store.DayClose[branch.Id] = store.OperatingDate;
            }
            return store;
        }

        /// <summary>The date <paramref name="offset"/> days from the operating date.</summary>
        public DateTime Day(int offset) => OperatingDate.AddDays(offset);

        public MemberRow Member(string memberId) => Members.FirstOrDefault(m => m.MemberId == memberId);
    }

    public class BranchRow
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class MemberRow
    {
        public string MemberId { get; set; }

        public string MemberName { get; set; }

        public string PhoneNumber { get; set; }

        public int BranchId { get; set; }
    }

    public class UserRow
    {
        public string UserId { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public int UserTypeId { get; set; }

        public int BranchId { get; set; }

        public string ClientId { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public List<string> Denied { get; set; } = new List<string>();
    }

    public class MenuRow : MenuRoleResponse
    {
        public List<int> UserTypes { get; set; } = new List<int>();
    }
}
