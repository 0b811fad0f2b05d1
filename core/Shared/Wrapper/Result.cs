/*
 * Concrete outcomes made through static Fail and Success factories, each turning the given
 * messages into a new list; Result<T> adds Data and hides the base Fail so a failure keeps the
 * generic type.
 */
namespace SelviNex.Shared.Wrapper
{
    public class Result : IResult
    {
        /// <summary>
        /// Initialized so a Result built without the factories still has a list to add to.
        /// </summary>
        public List<string> Messages { get; set; } = new List<string>();

        public bool Succeeded { get; set; }

        public static Result Fail(params string[] messages) => new Result { Succeeded = false, Messages = messages.ToList() };

        public static Result Success(params string[] messages) => new Result { Succeeded = true, Messages = messages.ToList() };
    }

    public class Result<T> : Result, IResult<T>
    {
        public T Data { get; set; }

        public static new Result<T> Fail(params string[] messages) => new Result<T> { Succeeded = false, Messages = messages.ToList() };

        public static Result<T> Success(T data, params string[] messages) => new Result<T> { Succeeded = true, Data = data, Messages = messages.ToList() };
    }
}
