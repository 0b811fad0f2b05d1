/*
 * Outcome contract: a success flag, messages and, in the generic form, a covariant typed payload.
 */
namespace SelviNex.Shared.Wrapper
{
    public interface IResult
    {
        List<string> Messages { get; set; }

        bool Succeeded { get; set; }
    }

    public interface IResult<out T> : IResult
    {
        T Data { get; }
    }
}
