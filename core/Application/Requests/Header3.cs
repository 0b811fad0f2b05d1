/*
 * Carries a single Name string, the same shape as Header1, Header2 and HeaderName.
 */
namespace SelviNex.Application.Requests
{
    public class Header3
    {
        public string Name { get; set; }
    }
}
