/*
 * Holds one named setting as a Name and Value pair of strings.
 */
namespace SelviNex.Application.Responses.StaticVariable
{
    public class StaticVariableResponse
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
