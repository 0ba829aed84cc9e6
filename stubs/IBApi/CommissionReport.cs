// Stand-in for the IB API client library, which no package registry serves.
namespace IBApi
{
    public class CommissionReport
    {
        public string ExecId { get; set; }
        public double Commission { get; set; }
        public string Currency { get; set; }
        public double RealizedPNL { get; set; }
    }
}
