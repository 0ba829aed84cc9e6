/*
 * Runs TwsService against the local TWS server that TwsStandIn serves from account.json on port
 * 7497. Events fire on the service's dispatch thread. The tests therefore hand them over through
 * ManualResetEventSlim and BlockingCollection and wait at most Timeout, so a missing event fails
 * the test instead of hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GalviRex.Models;
using GalviRex.Services;
using GalviRex.ViewModels;
using IBApi;
using StandIns;
using Xunit;

namespace Tests
{
    public class TwsServiceTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        static TwsServiceTests()
        {
            // Runs once, before the first test of this class, so all tests share one listener on
            // port 7497.
            new TwsStandIn(Path.Combine(AppContext.BaseDirectory, "account.json")).Start(7497);
        }

        [Fact]
        public void ConnectRaisesServiceConnectedAndDisconnectEndsTheConnection()
        {
            var service = new TwsService();
            var connected = new ManualResetEventSlim();
            service.ServiceConnected += connected.Set;

            service.Connect();

            // Connect returns before the dispatch thread delivers nextValidId, so the test waits
            // for it.
            Assert.True(connected.Wait(Timeout));
            Assert.True(service.IsConnected);
            service.Disconnect();
            Assert.False(service.IsConnected);
        }

        [Fact]
        public void RefusedConnectionRaisesServiceConnectionError()
        {
            // Port 0 lets the system pick a free port, and stopping the listener at once leaves a
            // port that refuses connections.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var service = new TwsService(closedPort);
            string error = null;
            service.ServiceConnectionError += message => error = message;

            service.Connect();

            // Checked without waiting, because the refused eConnect reports the error inside
            // Connect itself.
            Assert.NotNull(error);
            Assert.False(service.IsConnected);
        }

        [Fact]
        public void RequestOpenPositionsDeliversThePortfolio()
        {
            var service = new TwsService();
            var positions = new BlockingCollection<(string Account, Position Position)>();
            service.PositionReceived += (account, position) => positions.Add((account, position));
            service.Connect();

            service.RequestOpenPositions();

            var received = new List<(string Account, Position Position)>();
            for (var i = 0; i < 3; i++)
            {
                Assert.True(positions.TryTake(out var item, Timeout));
                received.Add(item);
            }
            service.Disconnect();
            var (account, msft) = received[1];
            Assert.Equal("DU1000001", account);
            Assert.Equal("MSFT  270115P00400000", msft.FinInstr);
            Assert.Equal(-1, msft.Pos);
            Assert.Equal(7.25, msft.Last);
            // The server computes market value as position times last price: -1 × 7.25 = -7.25.
            // Unrealized P&L is market value minus position times average cost, so 2.55 = -7.25 +
            // average cost gives an average cost of 9.80; precision 9 absorbs floating-point
            // error.
            Assert.Equal(-7.25, msft.MktVl, 9);
            Assert.Equal(2.55, msft.UnrlzdPL, 9);
            Assert.Equal(120.5, msft.RlzdPL);
            Assert.Equal(new[] { "AAPL  270115C00200000", "SPY" }, new[] { received[0].Position.FinInstr, received[2].Position.FinInstr });
        }

        [Fact]
        public void RequestExecutionsDeliversEachTransactionThenItsCommissionReport()
        {
            var service = new TwsService();
            var events = new BlockingCollection<object>();
            service.TransactionReceived += events.Add;
            service.CommissionReportReceived += events.Add;
            service.Connect();

            service.RequestExecutions();

            var received = new List<object>();
            // Six events come in: three executions, each followed by its commission report, and
            // the loop below pairs them by ExecId.
            for (var i = 0; i < 6; i++)
            {
                Assert.True(events.TryTake(out var item, Timeout));
                received.Add(item);
            }
            service.Disconnect();
            for (var i = 0; i < 6; i += 2)
            {
                var transaction = Assert.IsType<Transaction>(received[i]);
                Assert.Equal(transaction.ExecId, Assert.IsType<CommissionReport>(received[i + 1]).ExecId);
            }
            var spy = (Transaction)received[4];
            Assert.Equal((13, "SPY", "20261218", "C", 602.5, 4.1), (spy.OrderId, spy.Symbol, spy.LastTradeDateOrContractMonth, spy.Right, spy.Strike, spy.Price));
            var spyReport = (CommissionReport)received[5];
            Assert.Equal((0.65, "USD", 85.35), (spyReport.Commission, spyReport.Currency, spyReport.RealizedPNL));
        }

        [Fact]
        public void TwsViewModelConnectCommandReportsTheConnection()
        {
            var viewModel = new TwsViewModel();

            viewModel.ConnectCommand.Execute(null);

            Assert.Equal("Connected to TWS!", viewModel.StatusMessage);
        }
    }
}
