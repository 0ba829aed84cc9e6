// Stand-in for the IB API client library, which no package registry serves.
namespace IBApi
{
    public class ExecutionFilter
    {
    }
}
