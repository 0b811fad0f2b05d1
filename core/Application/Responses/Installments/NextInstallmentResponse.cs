/*
 * Holds the figures for one loan's upcoming installment, grouped by this month, next month and
 * due. Nothing in the class derives one figure from another, so totals such as NetTotal and
 * GrandTotalWithDue hold exactly what the producer set. Note the spellings DuePrinciple and the
 * mixed-case names, which any by-name binding must match.
 */
namespace SelviNex.Application.Responses.Installments
{
    public class NextInstallmentResponse
    {
        public int SN { get; set; }

        public string OrganizationName { get; set; }

        public string LoanNo { get; set; }

        /// <summary>
        /// LoanType is text, while every amount below is decimal.
        /// </summary>
        public string LoanType { get; set; }

        public decimal FINE { get; set; }

        public decimal Next_month_TotalPay { get; set; }

        public decimal Next_month_Total_Interest { get; set; }

        public decimal Next_month_Total_Principal { get; set; }

        public decimal GrandTotalWithDue { get; set; }

        public decimal This_month_TotalPay { get; set; }

        public decimal This_month_Total_Interest { get; set; }

        public decimal This_month_Total_Principal { get; set; }

        public decimal DueFine { get; set; }

        public decimal DueInterest { get; set; }

        public decimal DuePrinciple { get; set; }

        public decimal ApprovedAmount { get; set; }

        public decimal Total_Issued_Amt { get; set; }

        public decimal OutstandingBalance { get; set; }

        public decimal NetTotal { get; set; }
    }
}
