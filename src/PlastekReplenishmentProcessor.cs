/*
 * Implements card replenishment on top of the Plastek order item processor. It supplies
 * REPLENISHMENT and VOID_REPLENISHMENT as the transaction types. It runs a pay-in task or a void
 * task through PlastekDriverHelper, which executes the task and prints the matching cheque. The
 * base class handles order validation, transaction records and completion.
 */
using Brarovo.CashServer.Plastek;
using Brarovo.Data;
using Brarovo.CashServer.Services.Data.PriceList;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.PaymentSystem;
using Brarovo.Framework.Common;
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;

namespace Brarovo.CashServer.PaymentSystem.Plastek {
    public sealed class PlastekReplenishmentData : PlastekOrderItemData {
        private PlastekReplenishmentData() {
        }

        /// <summary>
        /// Wraps the card to be topped up. The base class keeps it for the processor.
        /// </summary>
        public PlastekReplenishmentData(PlastekCard card)
            : base(card) {
        }
    }

    internal sealed class PlastekReplenishmentProcessor : PlastekOrderItemProcessor<PlastekReplenishmentData> {
        protected override CardTransactionType TransactionCardType {
            get { return CardTransactionType.REPLENISHMENT; }
        }

        protected override CardTransactionType CancelTransactionCardType {
            get { return CardTransactionType.VOID_REPLENISHMENT; }
        }

        protected override Pair<AgentPostResult, ICheque> ExecuteTransactionTaskAndPrintCheque(IServiceOrderItem orderItem, PlastekCard card, IOrderPrices orderPrices) {
            var task = new PlastekPayInTask();
            task.Card = card.ConvertTo();
            // The pay-in sum is the item cost from orderPrices, the same value the base class
            // records on the transaction.
            task.Sum = orderPrices[orderItem].Cost;

            var cheque = new PlastekPayInCheque(card.Number);
            var taskRes = PlastekDriverHelper.ExecuteTaskAndPrintCheque<PlastekPayInResult>(task, cheque);
            // The cheque is returned with the result so the base PerformTransaction can hand it
            // back to the caller.
            return new Pair<AgentPostResult, ICheque>(taskRes, cheque);
        }

        protected override AgentPostResult ExecuteCancelTransactionTaskAndPrintCheque(PlastekCardTransaction transaction, PlastekCard card) {
            var task = new PlastekVoidTransactionTask();
            task.Card = card.ConvertTo();
            // The void targets the TransactionId stored when the original pay-in was marked
            // completed.
            task.VoidedTransactionId = transaction.TransactionId;

            var cheque = new PlastekVoidTransactionCheque(card.Number, null);
            return PlastekDriverHelper.ExecuteTaskAndPrintCheque<PlastekVoidTransactionResult>(task, cheque);
        }
    }
}
