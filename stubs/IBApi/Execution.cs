// Stand-in for the IB API client library, which no package registry serves.
namespace IBApi
{
    public class Execution
    {
        public int OrderId { get; set; }
        public string ExecId { get; set; }
        public double Price { get; set; }
    }
}
