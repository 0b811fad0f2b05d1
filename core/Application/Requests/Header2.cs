/*
 * Carries a single Name string, the same shape as Header1, Header3 and HeaderName.
 */
namespace SelviNex.Application.Requests
{
    public class Header2
    {
        public string Name { get; set; }
    }
}
