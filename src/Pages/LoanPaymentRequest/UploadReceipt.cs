/*
 * Declares an empty class with no members.
 */
namespace SelviNex.Client.Pages.LoanPaymentRequest
{
    public class UploadReceipt
    {
    }
}
