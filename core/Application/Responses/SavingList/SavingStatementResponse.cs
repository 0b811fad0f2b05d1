namespace SelviNex.Application.Responses.SavingList
{
    /// <summary>One movement of a saving account; the amounts are decimal text, or "" when empty.</summary>
    public class SavingStatementResponse
    {
        public string SystemDate { get; set; }

        public string Remarks { get; set; }

        public string WithdrawAmount { get; set; }

        public string DepositAmount { get; set; }

        public string Balance { get; set; }
    }
}
