// Stand-in for the IB API client library, which no package registry serves: tells the thread
// that processes messages that the reader has queued some.
namespace IBApi
{
    public interface EReaderSignal
    {
        void issueSignal();

        void waitForSignal();
    }
}
