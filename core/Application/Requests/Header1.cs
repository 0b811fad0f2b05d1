/*
 * Carries a single Name string, the same shape as Header2, Header3 and HeaderName.
 */
namespace SelviNex.Application.Requests
{
    public class Header1
    {
        public string Name { get; set; }
    }
}
