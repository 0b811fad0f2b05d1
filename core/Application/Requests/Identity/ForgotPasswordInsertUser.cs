namespace SelviNex.Application.Requests.Identity
{
    public class ForgotPasswordInsertUser
    {
    }
}
