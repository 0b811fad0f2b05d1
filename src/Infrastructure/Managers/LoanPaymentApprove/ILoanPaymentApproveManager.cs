namespace SelviNex.Client.Infrastructure.Managers.LoanPaymentApprove
{
    public interface ILoanPaymentApproveManager
    {
    }
}
