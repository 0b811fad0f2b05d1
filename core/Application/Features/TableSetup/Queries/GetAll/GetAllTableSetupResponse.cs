/*
 * Holds an Id and Name pair, as one row of a table setup listing.
 */
namespace SelviNex.Application.Features.TableSetup.Queries.GetAll
{
    public class GetAllTableSetupResponse
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
