/*
 * Bonus order item for a Plastek card, created by the swipe handler as either an activation or a
 * pay-in. Process takes the cash and card payment part of the order as the sum and calls the
 * driver on the UI dispatcher: a card without a PIN is authorized by number, others are paid in or
 * activated. A successful call stores the transaction and authorization ids and queues an order
 * bonus event carrying the bonus or balance from the result. Cancel reuses those stored ids to
 * void the authorization or transaction, or locks the card for an activation, and queues the
 * cancelled event.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Bonus {
    using Brarovo.CashServer.Data;
    using Brarovo.Common.Extensions;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.Framework.Common.CardProcessor;
    using Services;
    using Services.Data;
    using Services.Data.Orders;
    using Services.Helpers;

    using static Brarovo.Front.Localization.Resources.PlastekLocalResources;

    internal sealed class PlastekBonusCard : BaseBonusItem
    {
        private static readonly log4net.ILog Log = LogFactory.Instance.GetLogger(typeof(PlastekBonusCard));

        private readonly PlastekCard plastekCard;
        private readonly string name;
        /// <summary>
        /// True means a pay-in to an already activated card; false means the card is activated by
        /// this order.
        /// </summary>
        private readonly bool isActivated;

        /// <summary>
        /// Set in Process and sent to the driver; the ids below are filled only by successful
        /// driver results and read back by Cancel.
        /// </summary>
        private decimal Sum;
        private int transactionId;
        private int authId;

        /// <summary>
        /// Kept after a successful operation so that Cancel can mark the same event cancelled and
        /// queue it again.
        /// </summary>
        private OrderBonusEvent bonusEvent;

        public override string Name => name;
        /// <summary>
        /// A card with no PIN is handled by authorization by number instead of pay-in or
        /// activation.
        /// </summary>
        public bool IsCardByNumber => plastekCard.Pin.IsNullOrEmpty();

        /// <summary>
        /// Creates instance of bonus card.
        /// </summary>
        /// <param name="card">Plastek bonus card.</param>
        /// <param name="isActivated">Flag for payIn bonus card.</param>
        public PlastekBonusCard(ICardInfo card, bool isActivated) : this() {
            // The display name follows the mode: pay-in text for activated cards, activation text
            // otherwise.
            name = isActivated ? PlastekBonusCardPayIn : PlastekBonusCardActivate;
            this.isActivated = isActivated;
            plastekCard = (PlastekCard)card;
        }

        /// <summary>
        /// Required empty constructor.
        /// </summary>
        public PlastekBonusCard() {
        }

        public override void Process(IBaseOrder order, IOrderCloseParameters closeParameters) {
            // Only the cash and card payment parts give the sum, and it is computed before the
            // driver work is dispatched to the UI thread.
            Sum = BonusHelper.GetCashAndCardPaymentPartSum(order, closeParameters);

            UiDispatcher.Execute(() => { ProcessBonus(order); });
        }

        private void ProcessBonus(IBaseOrder order) {
            if (IsCardByNumber) {
                Log.InfoFormat("Plastek card (number {0}) bonus authorization started", plastekCard.Number);
                
                // On success the front events receive the bonus by card number, and the bonus
                // event records the balance from the authorization result.
                var authResponse = PlastekDriverHelper.AuthorizeBonus(plastekCard, Sum);

                if (Callback(authResponse)) {
                    Log.InfoFormat("Plastek card (number {0}) bonus authorization successful", plastekCard.Number);
                    ServiceFactory.Instance.FrontEvents.FireOrderBonusByCardNumber(Sum, plastekCard.Number, order);
                    
                    CreateBonusEvent(order, GetBonusSum(authResponse));
                } else {
                    Log.InfoFormat("Plastek card (number {0}) bonus authorization failed", plastekCard.Number);
                }
            } else {
                // Pay-in for an activated card, activation otherwise; both queue a bonus event
                // only on success.
                var result = isActivated ? PlastekDriverHelper.PayInBonus(plastekCard, Sum)
                                         : PlastekDriverHelper.ActivateBonus(plastekCard, Sum);

                if (Callback(result)) {
                    CreateBonusEvent(order, GetBonusSum(result));
                }
            }
        }

        /// <summary>
        /// Shared success check: stores the transaction id, plus the auth id for authorization
        /// results, or shows the driver's error and returns false. A successful result must be a
        /// PlastekOperationTaskResult or the cast throws.
        /// </summary>
        private bool Callback(AgentPostResult agentresult) {
            if (agentresult.Success) {
                transactionId = ((PlastekOperationTaskResult)agentresult).TransactionId;

                if (agentresult is PlastekAuthorizationResult authResult) {
                    authId = authResult.AuthId;
                }

                return true;
            }

            ServiceFactory.Instance.Messages.AddErrorMessage(string.Format(PlastekBonusErrorFormat, agentresult.Message), Front.Localization.Resources.MessagesResources.Plastek);
            return false;
        }

        /// <summary>
        /// Picks the event amount by result type: balance for authorization, bonus for activation
        /// and pay-in, zero for a failed result or any other type. The ids it stores repeat what
        /// Callback already set.
        /// </summary>
        private decimal GetBonusSum(AgentPostResult agentResult) {
            if (!agentResult.Success) {
                return decimal.Zero;
            }

            transactionId = ((PlastekOperationTaskResult)agentResult).TransactionId;

            if (agentResult is PlastekAuthorizationResult authResult) {
                authId = authResult.AuthId;
                return authResult.Balance.GetValueOrFakeDefault();
            }

            if (agentResult is PlastekActivateBonusResult activateResult) {
                return activateResult.Bonus.GetValueOrFakeDefault();
            }

            if (agentResult is PlastekPayInBonusResult payInResult) {
                return payInResult.Bonus.GetValueOrFakeDefault();
            }

            return decimal.Zero;
        }

        public override void Cancel(IBaseOrder order) {
            if (IsCardByNumber) {
                Log.InfoFormat("Plastek card (number {0}) bonus canceling authorization started", plastekCard.Number);
                
                // Voids using the auth id stored by a successful authorization; if none succeeded
                // on this instance the field is still zero.
                var result = Callback(PlastekDriverHelper.VoidAuthorizeBonus(plastekCard, authId));
                
                Log.InfoFormat("Plastek card (number {0}) bonus canceling authorization completed. Is canceled {1}", plastekCard.Number, result);

                if (result) {
                    CancelBonusEvent(order);
                }
            } else {
                // A pay-in is voided by its stored transaction id, while an activation is undone
                // by locking the card.
                var result = isActivated ? PlastekDriverHelper.VoidTransaction(plastekCard, transactionId)
                                         : PlastekDriverHelper.LockCard(plastekCard);

                if (Callback(result)) {
                    CancelBonusEvent(order);
                }
            }
        }

        /// <summary>
        /// Pay-in items pass at any sum; activation needs the sum to reach the activation price.
        /// With a price of 150, 149.99 fails with a warning and 150 passes.
        /// </summary>
        public override bool Validate(decimal sum) {
            if (isActivated || sum >= PlastekBonusAction.ActivationProductPrice) {
                return true;
            }

            PlastekBonusAction.ShowWarningMessages(string.Format(PlastekValidateBonusError, PlastekBonusErrorOrderSum));
            return false;
        }

        private void CreateBonusEvent(IBaseOrder order, decimal bonusSum) {
            // Uses the order's close time, so CloseInfo must be set by the time the order is
            // processed.
            bonusEvent = new OrderBonusEvent(order.CloseInfo.CloseTime, bonusSum, plastekCard.Number, Plastek);
            ServiceFactory.Instance.CashServer.UpdateTasksQueueManager.AddEntityToUpdateQueue(bonusEvent.ConvertTo(order));
        }

        private void CancelBonusEvent(IBaseOrder order) {
            // No event exists if processing never succeeded, so nothing is queued.
            if (bonusEvent == null) {
                return;
            }

            bonusEvent.Cancel();
            ServiceFactory.Instance.CashServer.UpdateTasksQueueManager.AddEntityToUpdateQueue(bonusEvent.ConvertTo(order));
        }
    }
}
