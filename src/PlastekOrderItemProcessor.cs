/*
 * Abstract base for service order items settled against a Plastek card. It fixes the shared flow
 * and leaves the actual driver task and cheque to subclasses. ValidateOrder rejects some payment
 * items. CreateTransaction and CreateCancelTransaction build PlastekCardTransaction records
 * stamped with local time, the item cost and the current terminal id, and differ only in the card
 * transaction type the subclass supplies. PerformTransaction and PerformCancelTransaction require
 * a card and run the subclass task. On failure they throw BrarovoException with the task message;
 * on success they mark the given transaction completed with the operation time and transaction id
 * from the result.
 */
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using System;
using Brarovo.CashServer.Plastek;
using Brarovo.Data;
using Brarovo.CashServer.Services.Data.PriceList;
using Brarovo.Front.Localization.Resources;
using Brarovo.CashServer.PaymentSystem;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.Framework.Common;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.Services.Extensions;

namespace Brarovo.CashServer.PaymentSystem.Plastek {
    
    
    /// <summary>
    /// TData carries the PlastekCard that both Perform methods read from data.Card.
    /// </summary>
    internal abstract class PlastekOrderItemProcessor<TData> : ServiceOrderItemProcessor<TData, PlastekCardTransaction> where TData : PlastekOrderItemData {
        
        /// <summary>
        /// Returns the task result with the printed cheque. PerformTransaction casts a successful
        /// result to PlastekOperationTaskResult, so implementations must return that type on
        /// success.
        /// </summary>
        protected abstract Pair<AgentPostResult, ICheque> ExecuteTransactionTaskAndPrintCheque(IServiceOrderItem orderItem, PlastekCard card, IOrderPrices orderPrices);

        protected abstract AgentPostResult ExecuteCancelTransactionTaskAndPrintCheque(PlastekCardTransaction transaction, PlastekCard card);

        protected abstract CardTransactionType CancelTransactionCardType { get; }

        protected abstract CardTransactionType TransactionCardType { get; }

        public sealed override void ValidateOrder(IProduct dish, IBaseOrder order) {
            base.ValidateOrder(dish, order);
            foreach (var item in order.GetPaymentItems()) {
                // The whole order is refused if any payment item does not print a cheque or has a
                // Plastek base type. For example, a single Plastek payment item makes the order
                // invalid even when all other items print cheques.
                if (!item.Type.PrintCheque || item.BaseType.IsPlastek()) {
                    throw new Brarovo.CashServer.Data.ValidationException(string.Format(PlastekLocalResources.ErrorOrderContainsPlastekTypeItem, dish.Name, item.Type.Name));
                }
            }
        }

        protected sealed override PlastekCardTransaction CreateTransaction(IServiceOrderItem orderItem, TData data, IOrderPrices orderPrices, Guid? sessionId) {
            var terminalSettings = PlastekMapping.Instance.GetCurrentPointOfSaleSettings();
            // The amount is this item's cost from orderPrices. The cancel record below uses the
            // same cost and terminal lookup, so both records carry matching amounts.
            return new PlastekCardTransaction(DateTime.Now, orderItem.PaymentSystem, TransactionCardType, sessionId, orderPrices[orderItem].Cost, data.Card, terminalSettings.TerminalId);
        }

        protected sealed override PlastekCardTransaction CreateCancelTransaction(IServiceOrderItem orderItem, TData data, IOrderPrices orderPrices, Guid? sessionId) {
            var terminalSettings = PlastekMapping.Instance.GetCurrentPointOfSaleSettings();
            return new PlastekCardTransaction(DateTime.Now, orderItem.PaymentSystem, CancelTransactionCardType, sessionId, orderPrices[orderItem].Cost, data.Card, terminalSettings.TerminalId);
        }

        protected sealed override ICheque PerformTransaction(IServiceOrderItem orderItem, PlastekCardTransaction transaction, TData data, IBaseOrder order, IOrderPrices orderPrices) {
            if (data.Card == null) {
                throw new InvalidOperationException("Plastek card can't be null");
            }
            var transactionResult = ExecuteTransactionTaskAndPrintCheque(orderItem, data.Card, orderPrices);
            var taskResult = transactionResult.First;
            if (!taskResult.Success) {
                throw new BrarovoException(taskResult.Message);
            }
            // The cast throws InvalidCastException if a successful result is of another type. The
            // completed time and id come from the driver, not from local values.
            PlastekOperationTaskResult operationResult = (PlastekOperationTaskResult)taskResult;
            transaction.SetCompleted(operationResult.OperationTime, operationResult.TransactionId);
            return transactionResult.Second;
        }

        /// <summary>
        /// The original transaction is handed to the subclass so it can refer to the operation
        /// being voided. Only cancelTransaction is marked completed here.
        /// </summary>
        protected sealed override void PerformCancelTransaction(PlastekCardTransaction transaction, TData data, Guid orderId, PlastekCardTransaction cancelTransaction) {
            if (data.Card == null) {
                throw new InvalidOperationException("Plastek card can't be null");
            }
            var taskResult = ExecuteCancelTransactionTaskAndPrintCheque(transaction, data.Card);
            if (!taskResult.Success) {
                throw new BrarovoException(taskResult.Message);
            }
            PlastekOperationTaskResult operationResult = (PlastekOperationTaskResult)taskResult;
            cancelTransaction.SetCompleted(operationResult.OperationTime, operationResult.TransactionId);
        }
    }
}
