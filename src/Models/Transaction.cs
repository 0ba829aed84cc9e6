/*
 * Holds one execution for display. The fields that execDetails sets once are plain
 * auto-properties. Commission, Currency and RealizedPNL raise PropertyChanged on every set, even
 * when the value does not change, so a bound row refreshes when the later report fills them.
 */
using GalviRex.Core;

namespace GalviRex.Models
{
    /// <summary>
    /// An execution from TWS. Its commission report arrives after the row is shown, so the
    /// three members that it fills raise PropertyChanged.
    /// </summary>
    public class Transaction : ObservableObject
    {
        private double _commission;
        private string _currency;
        private double _realizedPNL;

        public int OrderId { get; set; }
        /// <summary>
        /// A CommissionReport carries the same ExecId as its execution, which TwsServiceTests
        /// checks pair by pair.
        /// </summary>
        public string ExecId { get; set; }
        public double Price { get; set; }
        public string Symbol { get; set; }
        public string LastTradeDateOrContractMonth { get; set; }
        public string Right { get; set; }
        public double Strike { get; set; }
        public string TickerCode { get; set; }

        public double Commission
        {
            get => _commission;
            set
            {
                _commission = value;
                OnPropertyChanged(nameof(Commission));
            }
        }

        public string Currency
        {
            get => _currency;
            set
            {
                _currency = value;
                OnPropertyChanged(nameof(Currency));
            }
        }

        public double RealizedPNL
        {
            get => _realizedPNL;
            set
            {
                _realizedPNL = value;
                OnPropertyChanged(nameof(RealizedPNL));
            }
        }
    }
}
