// Stand-in for the IB API client library, which no package registry serves: it speaks a plain
// line protocol of this project's own, fields split by '|', to the TWS stand-in in stubs/StandIns.
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;

namespace IBApi
{
    public class EClientSocket
    {
        private readonly object _sendLock = new object();
        private TcpClient _tcpClient;
        private StreamWriter _writer;
        private volatile bool _isConnected;

        public EClientSocket(EWrapper wrapper, EReaderSignal signal)
        {
            Wrapper = wrapper;
            Signal = signal;
        }

        internal EWrapper Wrapper { get; }

        internal EReaderSignal Signal { get; }

        internal StreamReader Reader { get; private set; }

        public bool IsConnected() => _isConnected;

        public void eConnect(string host, int port, int clientId)
        {
            try
            {
                _tcpClient = new TcpClient(host, port);
            }
            catch (SocketException e)
            {
                // A refused connection is reported to the wrapper, not thrown.
                Wrapper.error(e);
                return;
            }
            var stream = _tcpClient.GetStream();
            Reader = new StreamReader(stream);
            _writer = new StreamWriter(stream) { AutoFlush = true };
            _isConnected = true;
            Send("startApi", clientId);
        }

        public void eDisconnect()
        {
            if (!_isConnected)
                return;
            _isConnected = false;
            _tcpClient.Close();
            // Wakes the thread that processes messages, so that it sees the connection is gone.
            Signal.issueSignal();
        }

        public void reqAccountUpdates(bool subscribe, string acctCode) => Send("reqAccountUpdates", subscribe, acctCode);

        public void reqExecutions(int reqId, ExecutionFilter filter) => Send("reqExecutions", reqId);

        internal void ConnectionClosed(StreamReader reader)
        {
            // A reader of an earlier connection that ends late leaves the current one alone.
            if (reader != Reader)
                return;
            _isConnected = false;
            Signal.issueSignal();
        }

        private void Send(params object[] fields)
        {
            if (!_isConnected)
            {
                Wrapper.error(-1, 504, "Not connected");
                return;
            }
            lock (_sendLock)
            {
                _writer.WriteLine(string.Join("|", Array.ConvertAll(fields, f => Convert.ToString(f, CultureInfo.InvariantCulture))));
            }
        }
    }
}
