namespace GalviRex.Models
{
    /// <summary>
    /// An open position of the web app, with the price at which its exit alarm fires.
    /// </summary>
    public class OpenPosition
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public double Quantity { get; set; }
        public double EntryPrice { get; set; }
        public double ExitAlarmPrice { get; set; }
    }
}
