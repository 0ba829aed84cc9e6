// Stand-in for the IB API client library, which no package registry serves: the callbacks that
// the library's reader raises, as many as this project implements.
using System;

namespace IBApi
{
    public interface EWrapper
    {
        void nextValidId(int orderId);

        void error(Exception e);

        void error(int id, int errorCode, string errorMsg);

        void updatePortfolio(Contract contract, double position, double marketPrice, double marketValue,
            double averageCost, double unrealizedPNL, double realizedPNL, string accountName);

        void execDetails(int reqId, Contract contract, Execution execution);

        void commissionReport(CommissionReport commissionReport);
    }
}
