/*
 * Carries a single Name string, the same shape as Header1, Header2 and Header3.
 */
namespace SelviNex.Application.Requests
{
    public class HeaderName
    {
        public string Name { get; set; }
    }
}
