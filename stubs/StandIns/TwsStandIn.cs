// Stand-in for Trader Workstation (TWS), the trading host that the IB API connects to, which
// can't be had here. It serves the account file beside it in the line protocol of stubs/IBApi.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;

namespace StandIns
{
    public class TwsStandIn
    {
        private readonly Account _account;

        public TwsStandIn(string accountFile)
        {
            _account = JsonSerializer.Deserialize<Account>(File.ReadAllText(accountFile), new JsonSerializerOptions(JsonSerializerDefaults.Web));
        }

        public void Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream);
                var writer = new StreamWriter(stream) { AutoFlush = true };
                void Send(params object[] fields) =>
                    writer.WriteLine(string.Join("|", fields.Select(f => Convert.ToString(f, CultureInfo.InvariantCulture))));
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var request = line.Split('|');
                        switch (request[0])
                        {
                            case "startApi":
                                // Only nextValidId answers the start here; TWS also sends the list
                                // of managed accounts.
                                Send("nextValidId", 1);
                                break;
                            case "reqAccountUpdates":
                                if (!bool.Parse(request[1]))
                                    break;
                                // Only updatePortfolio rows are sent here; TWS also sends account
                                // values, the account time and accountDownloadEnd.
                                foreach (var p in _account.Positions)
                                {
                                    var marketValue = p.Position * p.LastPrice;
                                    Send("updatePortfolio", p.LocalSymbol, p.Position, p.LastPrice, marketValue, p.AverageCost,
                                        marketValue - p.Position * p.AverageCost, p.RealizedPnl, _account.Name);
                                }
                                break;
                            case "reqExecutions":
                                // No execDetailsEnd follows the list here, unlike TWS, which sends
                                // one after the last execution.
                                foreach (var e in _account.Executions)
                                {
                                    Send("execDetails", request[1], e.Symbol, e.Expiry, e.Right, e.Strike, e.OrderId, e.ExecId, e.Price);
                                    var report = e.CommissionReport;
                                    Send("commissionReport", e.ExecId, report.Commission, report.Currency, report.RealizedPnl);
                                }
                                break;
                            default:
                                Send("error", -1, 321, "Unknown request: " + request[0]);
                                break;
                        }
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        private record Account(string Name, PortfolioPosition[] Positions, AccountExecution[] Executions);

        private record PortfolioPosition(string LocalSymbol, double Position, double AverageCost, double LastPrice, double RealizedPnl);

        private record AccountExecution(int OrderId, string ExecId, string Symbol, string Expiry, string Right, double Strike,
            double Price, ExecutionCommission CommissionReport);

        private record ExecutionCommission(double Commission, string Currency, double RealizedPnl);
    }
}
