// Stand-in for the IB API client library, which no package registry serves.
using System.Threading;

namespace IBApi
{
    public class EReaderMonitorSignal : EReaderSignal
    {
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);

        public void issueSignal() => _signal.Set();

        public void waitForSignal() => _signal.WaitOne();
    }
}
