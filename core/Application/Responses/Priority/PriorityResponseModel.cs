namespace SelviNex.Application.Responses.Priority
{
    /// <summary>An account head and its place in the order installments are settled (lower first).</summary>
    public class PriorityResponseModel
    {
        public string ACC_Head { get; set; }

        public int priority { get; set; }
    }
}
