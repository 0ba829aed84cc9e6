using System;
using System.Threading;
using IBApi;
using GalviRex.Models;

namespace GalviRex.Services
{
    /// <summary>
    /// Connects to TWS through the IB API and raises its callbacks as events.
    /// </summary>
    public class TwsService : EWrapper
    {
        private readonly int _port;
        private readonly EReaderSignal _signal = new EReaderMonitorSignal();
        private readonly EClientSocket _clientSocket;

        public event Action ServiceConnected;
        public event Action<string> ServiceConnectionError;
        public event Action<string, Position> PositionReceived;
        public event Action<Transaction> TransactionReceived;
        public event Action<CommissionReport> CommissionReportReceived;

        public TwsService(int port = 7497)
        {
            _port = port;
            _clientSocket = new EClientSocket(this, _signal);
        }

        public bool IsConnected => _clientSocket.IsConnected();

        public void Connect()
        {
            // A refused connection is raised as ServiceConnectionError, through the error
            // callback, before this check. IsConnected then stays false, so no reader or dispatch
            // thread is started.
            _clientSocket.eConnect("127.0.0.1", _port, 0);
            if (!_clientSocket.IsConnected())
                return;

            var reader = new EReader(_clientSocket, _signal);
            reader.Start();
            // The callbacks run on this thread, which processes the messages that the reader queues.
            new Thread(() =>
            {
                // The condition is checked again after each batch, so the thread ends once it is
                // woken and the socket reports that it is no longer connected.
                while (_clientSocket.IsConnected())
                {
                    _signal.waitForSignal();
                    reader.processMsgs();
                }
            }) { IsBackground = true }.Start();
        }

        public void Disconnect() => _clientSocket.eDisconnect();

        /// <summary>
        /// Subscribes with an empty account code; each position then arrives through
        /// updatePortfolio as a PositionReceived event.
        /// </summary>
        public void RequestOpenPositions() => _clientSocket.reqAccountUpdates(true, "");

        /// <summary>
        /// Request id 1 with an empty filter; each execution then comes back through execDetails as
        /// a TransactionReceived event.
        /// </summary>
        public void RequestExecutions() => _clientSocket.reqExecutions(1, new ExecutionFilter());

        /// <summary>
        /// The order id is dropped; the callback only serves as the sign that the API session is
        /// up.
        /// </summary>
        public void nextValidId(int orderId) => ServiceConnected?.Invoke();

        public void error(Exception e) => ServiceConnectionError?.Invoke(e.Message);

        /// <summary>
        /// Every error of this overload, whatever its id or code, is raised as a connection error
        /// carrying only its message.
        /// </summary>
        public void error(int id, int errorCode, string errorMsg) => ServiceConnectionError?.Invoke(errorMsg);

        public void updatePortfolio(Contract contract, double position, double marketPrice, double marketValue,
            double averageCost, double unrealizedPNL, double realizedPNL, string accountName)
        {
            // Only the contract's local symbol is kept, and the average cost is not passed on.
            PositionReceived?.Invoke(accountName, new Position
            {
                FinInstr = contract.LocalSymbol,
                Pos = position,
                MktVl = marketValue,
                UnrlzdPL = unrealizedPNL,
                RlzdPL = realizedPNL,
                Last = marketPrice
            });
        }

        public void execDetails(int reqId, Contract contract, Execution execution)
        {
            // Commission, Currency and RealizedPNL stay unset here; CommissionReportReceived
            // delivers them later under the same ExecId.
            TransactionReceived?.Invoke(new Transaction
            {
                OrderId = execution.OrderId,
                ExecId = execution.ExecId,
                Price = execution.Price,
                Symbol = contract.Symbol,
                LastTradeDateOrContractMonth = contract.LastTradeDateOrContractMonth,
                Right = contract.Right,
                Strike = contract.Strike
            });
        }

        public void commissionReport(CommissionReport commissionReport) => CommissionReportReceived?.Invoke(commissionReport);
    }
}
