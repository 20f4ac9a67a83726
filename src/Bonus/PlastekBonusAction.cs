/*
 * Listens for swipes of cards registered under "plastek" while an order is being built, asks the
 * card driver for the card's state under a progress bar, and decides whether the card earns a
 * bonus item. A card reported as not activated, by error code or by status, becomes an activation
 * bonus if the order sum reaches the activation price; an activated card becomes a pay-in bonus.
 * Any other result, or a failed session check, shows a localized error message instead.
 * SubscribeToCardSlide stores the order builder whose sum is checked, and UnSubscribeToCardSlide
 * detaches the handler.
 */
namespace Brarovo.CashServer.PaymentSystem.Plastek.Bonus {
    using System;
    using System.Linq;
    using Cheque;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.Framework.Common.CardProcessor;
    using Brarovo.Front.Controllers;
    using Services;
    using Services.Data;
    using Services.Extensions;

    using static Brarovo.Front.Localization.Resources.PlastekLocalResources;

    internal sealed class PlastekBonusAction : Services.BasePaymentAction {
        /// <summary>
        /// An agent error with this code is treated like a successful lookup with the not-activated
        /// status: both allow activation in this order.
        /// </summary>
        private const int NotActivatedPlastekCardErrorCode = 8;
        /// <summary>
        /// Status 0 leads to activation and status 1 to pay-in; any other status is rejected and
        /// its localized name is shown.
        /// </summary>
        private const int CardNotActivatedStatus = 0;
        private const int CardActivatedStatus = 1;

        /// <summary>
        /// Last swiped card, overwritten on every swipe including ignored ones, and handed to the
        /// bonus item built in AddBonusByCard.
        /// </summary>
        private PlastekCard card;
        private Services.EntityBuilders.Orders.IBaseOrderBuilder order;

        /// <summary>
        /// Subscribe to cardprocessor events for take plastek bonus from settings.
        /// </summary>
        /// <param name="orderBuilder">Order.</param>
        public override void SubscribeToCardSlide(Services.EntityBuilders.Orders.IBaseOrderBuilder orderBuilder) {
            // The builder stored next is the one whose result sum is compared with the activation
            // price on each swipe.
            CardProcessor.Instance.AddCardRolledHandler(OnCardRolled, "plastek");
            order = orderBuilder;
        }

        /// <summary>
        /// Handler for get plastek card and fire bonus event.
        /// </summary>
        private void OnCardRolled(object sender, CardRolledEventArgs e) {
            // Card info that is not a PlastekCard gives null and the swipe is ignored, as are
            // swipes when Plastek is not installed or bonuses are disabled in the mapping.
            card = e.CardInfo as PlastekCard;

            if (card == null || !PlastekConfigurationManager.Instance.IsPlastekInstalled || !PlastekMapping.Instance.BonusEnabled) {
                return;
            }

            // The card lookup runs behind the progress bar, and its result, success or error, goes
            // straight to the decision logic.
            var info = PlastekViewManager.ExecuteWithProgressBar(() => PlastekDriverHelper.GetCardInfoSilent(card), PlastekBonusCardParsing);
            BonusActionCallback(info);
        }

        internal static void ShowWarningMessages(string message) {
            ServiceFactory.Instance.Messages.AddErrorMessage(string.Format(PlastekBonusErrorFormat, message), Front.Localization.Resources.MessagesResources.Plastek);
        }

        private void BonusActionCallback(AgentPostResult agentresult) {
            // A non-empty session error stops processing before the card result is examined.
            var error = PlastekConfigurationManager.ValidateSession();

            if (!error.IsNullOrEmpty()) {
                ShowWarningMessages(error);
                return;
            }

            // A failed result is cast to AgentErrorResult and a successful one to
            // PlastekCardInfoResult. For example, a failed lookup with NCode 8 and a successful
            // one with Status 0 both mark the card as new.
            bool newCard = !agentresult.Success && ((AgentErrorResult)agentresult).NCode == NotActivatedPlastekCardErrorCode
                     || agentresult.Success && ((PlastekCardInfoResult)agentresult).Status == CardNotActivatedStatus;
            bool unlockCard = agentresult.Success && ((PlastekCardInfoResult)agentresult).Status == CardActivatedStatus;
            
            var sum = ServiceFactory.Instance.Orders.GetResultSum(order);

            // The sum limit applies only to new cards. For example, with activation products
            // priced 100 and 150 the limit is 150, so an order of 120 rejects a new card, while an
            // activated card is accepted at any sum.
            if (sum < ActivationProductPrice && newCard) {
                ShowWarningMessages(PlastekBonusErrorOrderSum);
                return;
            }

            if (newCard || unlockCard) {
                AddBonusByCard(unlockCard);
            } else {
                // A failed lookup with a code other than 8 shows the stopped-card text; a
                // successful lookup shows the friendly name of its status.
                var cardStatus = agentresult.Success ? PlastekCardStatusHelper.FindByValue(((PlastekCardInfoResult)agentresult).Status).GetLocalizedFriendlyName()
                                                     : CardStatusStopped;
                
                ShowWarningMessages(string.Format(PlastekBonusError, agentresult.Message, cardStatus));
            }
        }
        
        private void AddBonusByCard(bool toPayIn) {
            // The item is raised on the UI dispatcher; true makes it a pay-in, false an
            // activation.
            UiDispatcher.Execute(() => OnBonusItemAdded(this, new EventArgs<BaseBonusItem>(new PlastekBonusCard(card, toPayIn))));
        }

        /// <summary>
        /// Unsubscribe to cardprocessor events for take plastek bonus from settings.
        /// </summary>
        public override void UnSubscribeToCardSlide() {
            CardProcessor.Instance.RemoveCardRolledHandler(OnCardRolled);
        }

        /// <summary>
        /// Uses the first non-deleted Plastek payment system and the highest sale price among its
        /// activation products; First and Max throw if no such system or product exists.
        /// </summary>
        internal static decimal ActivationProductPrice => ServiceFactory.Instance.ServerEntities.GetAllNotDeleted<IPaymentSystem>(s => s.IsPlastek())
                                                                                                .First()
                                                                                                .ActivationProducts
                                                                                                .Max(p => p.SalePrice);
    }
}
