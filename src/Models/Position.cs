namespace GalviRex.Models
{
    /// <summary>
    /// A row of the TWS portfolio.
    /// </summary>
    public class Position
    {
        public string FinInstr { get; set; }
        public double Pos { get; set; }
        public double MktVl { get; set; }
        public double UnrlzdPL { get; set; }
        public double RlzdPL { get; set; }
        public double Last { get; set; }
    }
}
