/*
 * Activates a Plastek card for an order item and locks it when that activation is cancelled. Both
 * paths build a driver task from the converted card, create a cheque for the card number, and run
 * the pair through PlastekDriverHelper.ExecuteTaskAndPrintCheque. Only activation also sets a sum
 * and returns its cheque with the result.
 */
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data.PriceList;
using Brarovo.CashServer.Plastek;
using Brarovo.Framework.Common;
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;

namespace Brarovo.CashServer.PaymentSystem.Plastek
{
    sealed class PlastekActivationProcessor : PlastekOrderItemProcessor<PlastekActivationData>
    {
        protected override Brarovo.Data.CardTransactionType TransactionCardType
        {
            get { return Brarovo.Data.CardTransactionType.Activate_Card; }
        }

        /// <summary>
        /// Cancelling an activation is recorded as a card lock.
        /// </summary>
        protected override Brarovo.Data.CardTransactionType CancelTransactionCardType
        {
            get { return Brarovo.Data.CardTransactionType.Lock_Card; }
        }

        protected override Pair<Brarovo.Data.AgentPostResult, ICheque> ExecuteTransactionTaskAndPrintCheque(IServiceOrderItem orderItem, PlastekCard card, IOrderPrices orderPrices)
        {
            Brarovo.Data.PlastekActivateCardTask task = new Brarovo.Data.PlastekActivateCardTask();
            task.Card = card.ConvertTo();
            // The sum is this item's cost, looked up in the order prices by the item itself.
            task.Sum = orderPrices[orderItem].Cost;
            var cheque = new PlastekActivateCardCheque(card.Number);
            var result = PlastekDriverHelper.ExecuteTaskAndPrintCheque<Brarovo.Data.PlastekActivateCardResult>(task, cheque);
            // The cheque is returned alongside the driver result so the caller receives both.
            return new Pair<Brarovo.Data.AgentPostResult, ICheque>(result, cheque);
        }

        protected override Brarovo.Data.AgentPostResult ExecuteCancelTransactionTaskAndPrintCheque(PlastekCardTransaction transaction, PlastekCard card)
        {
            // Unlike activation, the lock task carries no sum and its cheque is not returned.
            Brarovo.Data.PlastekLockCardTask task = new Brarovo.Data.PlastekLockCardTask();
            task.Card = card.ConvertTo();
            var cheque = new PlastekLockCardCheque(card.Number);
            return PlastekDriverHelper.ExecuteTaskAndPrintCheque<Brarovo.Data.PlastekLockCardResult>(task, cheque);
        }
    }
}
