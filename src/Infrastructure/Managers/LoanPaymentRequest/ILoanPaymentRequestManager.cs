namespace SelviNex.Client.Infrastructure.Managers.LoanPaymentRequest
{
    public interface ILoanPaymentRequestManager
    {
    }
}
