namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of saving accounts.</summary>
    public class SavingAccountsData
    {
        public List<SavingAccountRow> Accounts { get; set; } = new List<SavingAccountRow>();

        /// <summary>Deposits and withdrawals of the accounts, in the order they were made on a day.</summary>
        public List<SavingMovementRow> Movements { get; set; } = new List<SavingMovementRow>();
    }

    public class SavingAccountRow
    {
        public string AccountNo { get; set; }

        public string MemberId { get; set; }

        public string AccType { get; set; }

        /// <summary>Balance before the first movement in <see cref="SavingAccountsData.Movements"/>.</summary>
        public decimal OpeningBalance { get; set; }

        public decimal MinimumBalance { get; set; }

        /// <summary>Interest accrued and not yet posted.</summary>
        public decimal Interest { get; set; }
    }

    public class SavingMovementRow
    {
        public string AccountNo { get; set; }

        /// <summary>Day offset from the operating date.</summary>
        public int Day { get; set; }

        public string Remarks { get; set; }

        public decimal Withdraw { get; set; }

        public decimal Deposit { get; set; }
    }
}
