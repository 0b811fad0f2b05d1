/*
 * Holds one row of the current installments. Every property name and type matches
 * CancelInstallments, which is what lets CurrentInstallmentProfile map between them by name. Any
 * change here needs the same change there to keep that mapping complete.
 */
namespace SelviNex.Application.Responses.Installments
{
    public class CurrentInstallmentList
    {
        public int SN { get; set; }

        public string OrganizationName { get; set; }

        public string Acc_Head { get; set; }

        public string LoanNo { get; set; }

        /// <summary>
        /// All money values are decimal, so sums over rows avoid binary floating-point rounding.
        /// </summary>
        public decimal Balance { get; set; }

        public decimal OverduePrincipal { get; set; }

        public decimal Principal { get; set; }

        public decimal Interest { get; set; }

        public decimal Fine { get; set; }

        public decimal Rebate { get; set; }

        public decimal InterestUptoMonthend { get; set; }

        public decimal NetTotal { get; set; }

        public int priority { get; set; }

        public decimal CFine { get; set; }

        public decimal CInterest { get; set; }

        public decimal CRebate { get; set; }

        public decimal COverduePrincipal { get; set; }

        public decimal CPrincipal { get; set; }

        public bool IsChecked { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// PaymentDate is a string, not a DateTime, so its format is whatever the producer wrote.
        /// </summary>
        public string PaymentDate { get; set; }
    }
}
