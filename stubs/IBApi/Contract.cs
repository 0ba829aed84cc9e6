// Stand-in for the IB API client library, which no package registry serves.
namespace IBApi
{
    public class Contract
    {
        public string Symbol { get; set; }
        public string LocalSymbol { get; set; }
        public string LastTradeDateOrContractMonth { get; set; }
        public string Right { get; set; }
        public double Strike { get; set; }
    }
}
