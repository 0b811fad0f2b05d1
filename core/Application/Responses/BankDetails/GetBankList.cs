/*
 * Lists one bank by code and name. BankId is nullable, so a row can have a code without an id.
 */
namespace SelviNex.Application.Responses.BankDetails
{
    public class GetBankList
    {
        public int? BankId { get; set; }

        public string BankCode { get; set; }

        public string BankName { get; set; }
    }
}
