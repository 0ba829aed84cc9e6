/*
 * Lists executions reported by TwsService as Transaction rows. The constructor connects the
 * service if needed and subscribes to transaction and commission report events before requesting
 * executions, so the handlers are attached before any reply is asked for. Each transaction is
 * keyed by order id and execution id. A repeat only updates the price, while a new one gets a
 * ticker code and is added to both the dictionary and the bound collection on the UI thread.
 * Commission reports are matched to rows by ExecId.
 */
using IBApi;
using GalviRex.Core;
using GalviRex.Models;
using GalviRex.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace GalviRex.ViewModels
{
    public class TransactionViewModel : ViewModel, IDisposable
    {
        private readonly TwsService _twsService;

        public ObservableCollection<Transaction> Transactions
        {
            get => _transactions;
            set
            {
                if (_transactions != value)
                {
                    _transactions = value;
                    OnPropertyChanged(nameof(Transactions));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private ObservableCollection<Transaction> _transactions = new ObservableCollection<Transaction>();
        private Dictionary<string, Transaction> _transactionsDictionary = new Dictionary<string, Transaction>();

        public TransactionViewModel(TwsService twsService)
        {
            _twsService = twsService;
            if (!_twsService.IsConnected)
            {
                _twsService.Connect();
            }
            _twsService.TransactionReceived += OnTransactionReceived;
            _twsService.CommissionReportReceived += OnCommissionReportReceived;
            _twsService.RequestExecutions();
        }

        private string GetOptionTickerCode(Transaction transaction)
        {
            // Assuming LastTradeDateOrContractMonth is in format "yyyyMMdd" and Strike is in format "price"
            string root = transaction.Symbol;
            // A contract with no "yyyyMMdd" date, such as a stock, has no option code: its symbol is
            // shown. Characters 2 to 7 of "yyyyMMdd" give "yyMMdd".
            if ((transaction.LastTradeDateOrContractMonth?.Length ?? 0) < 8)
                return root;
            string expiration = transaction.LastTradeDateOrContractMonth.Substring(2, 6); // yyMMdd
            // Any right other than "C" is written as P.
            string contractType = transaction.Right == "C" ? "C" : "P";
            // Example: strike 150.5 times 1000 is 150500, padded to eight digits as 00150500; D8
            // only sets a minimum width, so a strike of 100000 or more gives more than eight
            // digits.
            string strike = ((int)Math.Round(transaction.Strike * 1000)).ToString("D8"); // 8 digits for strike

            return $"{root}{expiration}{contractType}{strike}";
        }

        private void OnTransactionReceived(Transaction transaction)
        {
            // Example: order 12 with execution id X gives key "12_X".
            string uniqueIdentifier = $"{transaction.OrderId}_{transaction.ExecId}";
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (_transactionsDictionary.TryGetValue(uniqueIdentifier, out var existingTransaction))
                {
                    // Update the existing transaction
                    existingTransaction.Price = transaction.Price;
                }
                else
                {
                    // Only new rows get a ticker code; later updates keep the code computed here.
                    transaction.TickerCode = GetOptionTickerCode(transaction);     
                    Transactions.Add(transaction);
                    _transactionsDictionary[uniqueIdentifier] = transaction;
                }
            });
        }

        private void OnCommissionReportReceived(CommissionReport commissionReport)
        {
            // Find the transaction with the matching ExecId
            var transaction = Transactions.FirstOrDefault(t => t.ExecId == commissionReport.ExecId);
            // A report whose ExecId matches no row already added is dropped, and if two rows share
            // an ExecId only the first one found is updated.
            if (transaction != null)
            {
                transaction.Commission = commissionReport.Commission;
                transaction.Currency = commissionReport.Currency;
                transaction.RealizedPNL = commissionReport.RealizedPNL;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // Removes both event handlers so this instance stops receiving transaction and
            // commission updates.
            _twsService.TransactionReceived -= OnTransactionReceived;
            _twsService.CommissionReportReceived -= OnCommissionReportReceived;
        }
    }
}
