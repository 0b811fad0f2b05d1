/*
 * Holds one line of a loan statement.
 */
namespace SelviNex.Application.Responses.LoanList
{
    public class LoanStatementResponse
    {
        /// <summary>
        /// Every field, the amounts included, is a string. Sums or comparisons therefore need
        /// parsing first, and the number format is whatever the producer wrote.
        /// </summary>
        public string DATE { get; set; }

        public string ValueDate { get; set; }

        public string Particular { get; set; }

        public string IssuedAmount { get; set; }

        public string rebate { get; set; }

        public string Principal { get; set; }

        public string Interest { get; set; }

        public string Fine { get; set; }

        public string SCharge { get; set; }

        public string Balance { get; set; }

        public string Remaining { get; set; }
    }
}
