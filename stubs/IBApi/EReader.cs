// Stand-in for the IB API client library, which no package registry serves: a thread reads the
// TWS stand-in's lines into a queue, and processMsgs hands them to the wrapper.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;

namespace IBApi
{
    public class EReader
    {
        private readonly EClientSocket _clientSocket;
        private readonly EReaderSignal _signal;
        private readonly ConcurrentQueue<string[]> _messages = new ConcurrentQueue<string[]>();

        public EReader(EClientSocket clientSocket, EReaderSignal signal)
        {
            _clientSocket = clientSocket;
            _signal = signal;
        }

        public void Start()
        {
            var reader = _clientSocket.Reader;
            new Thread(() =>
            {
                // In this stub a failed read ends the thread quietly, with no error callback. The
                // IB API reader reports the exception through the wrapper's error method and
                // disconnects.
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        _messages.Enqueue(line.Split('|'));
                        _signal.issueSignal();
                    }
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                _clientSocket.ConnectionClosed(reader);
            }) { IsBackground = true }.Start();
        }

        public void processMsgs()
        {
            var wrapper = _clientSocket.Wrapper;
            while (_messages.TryDequeue(out var f))
            {
                switch (f[0])
                {
                    case "nextValidId":
                        wrapper.nextValidId(int.Parse(f[1], CultureInfo.InvariantCulture));
                        break;
                    case "error":
                        wrapper.error(int.Parse(f[1], CultureInfo.InvariantCulture), int.Parse(f[2], CultureInfo.InvariantCulture), f[3]);
                        break;
                    case "updatePortfolio":
                        wrapper.updatePortfolio(new Contract { LocalSymbol = f[1] }, Number(f[2]), Number(f[3]), Number(f[4]),
                            Number(f[5]), Number(f[6]), Number(f[7]), f[8]);
                        break;
                    case "execDetails":
                        wrapper.execDetails(int.Parse(f[1], CultureInfo.InvariantCulture),
                            new Contract { Symbol = f[2], LastTradeDateOrContractMonth = f[3], Right = f[4], Strike = Number(f[5]) },
                            new Execution { OrderId = int.Parse(f[6], CultureInfo.InvariantCulture), ExecId = f[7], Price = Number(f[8]) });
                        break;
                    case "commissionReport":
                        wrapper.commissionReport(new CommissionReport { ExecId = f[1], Commission = Number(f[2]), Currency = f[3], RealizedPNL = Number(f[4]) });
                        break;
                }
            }
        }

        private static double Number(string field) => double.Parse(field, CultureInfo.InvariantCulture);
    }
}
