/*
 * Covers Plastek payments of each kind. A payment by card number is authorized when added,
 * confirmed after a message-box answer, and voided on cancel or storno. A payment by swiped card
 * pays out at once, posts VAT and is returned on storno. Activation and replenishment can also be
 * sold as order items and are undone on storno. The remaining tests check the validation rules on
 * processors, payment items and sums. Balances are read back from `PlastekProcessing` after each
 * step.
 */
using System;
using System.Linq;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.Plastek;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data.Payment;
using Brarovo.CashServer.Services.Exceptions;
using Brarovo.CashServer.Util;
using Brarovo.Data;
using Xunit;
using static Brarovo.CashServer.PaymentSystem.Plastek.Tests.Plastek;
using Texts = Brarovo.Front.Localization.Resources.PlastekLocalResources;
using V5 = Brarovo.Front.Api.V5.PaymentTypes;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Tests {
  public sealed class PaymentTests {
    /// <summary>
    /// Looked up by the payment system's name on each use, so every call gets the payment type
    /// registered when the plug-in loaded.
    /// </summary>
    private static IExternalNonCashPaymentType PaymentType => NonCashPaymentType.GetExternalPaymentType(Host.PaymentSystem.Name);

    private static PlastekPaymentItem PayByNumber(Order order, string number, decimal? sum = null) {
      PlastekPaymentItem item = null;
      // The item is assigned inside the lambda because `Capture` returns only the printed text.
      Capture(() => item = (PlastekPaymentItem)Host.CashPage.Pay(order, Host.PlastekType, new PlastekPaymentItemAdditionalData { CardNumber = number }, sum));
      return item;
    }

    /// <summary>A payment item with the card that the card popup returns.</summary>
    private static PlastekPaymentItem BySwipedCard(string number) {
      // Created without additional data; the test then sets the card directly, in place of the
      // card popup.
      var item = (PlastekPaymentItem)PaymentType.CreatePaymentItem(Guid.NewGuid(), Host.PlastekType);
      item.Card = Swiped(number);
      return item;
    }

    private static OrderItem ServiceItem(IProduct product, decimal price, IServiceOrderItemData data) {
      // `FixedPrice` sets the item's price regardless of the product, for example 500 for an
      // activation.
      return new OrderItem(Guid.NewGuid(), product, Host.PaymentSystem, data) { FixedPrice = price };
    }

    [Fact]
    public void APaymentByCardNumberIsAuthorizedConfirmedAndNotReturnedOnceConfirmed() {
      ShiftOpen();
      var number = Issue(1000);
      var order = NewOrder(300);

      var text = Capture(() => Host.CashPage.Pay(order, Host.PlastekType, new PlastekPaymentItemAdditionalData { CardNumber = number }, null));
      var item = (PlastekPaymentItem)order.Payments.Single();
      // The authorization task text and the signature line each appear twice in the printed
      // output.
      Assert.Equal(2, Count(text, Texts.TaskAuthorization + "\n"));
      Assert.Equal(2, Count(text, Texts.ChequeSignature));
      Assert.Equal(CardTransactionType.Authorization, item.Transaction.Type);
      Assert.Contains("Transaction: " + item.Transaction.TransactionId, text);

      // The confirmation message box will answer yes.
      Answer(true);
      Capture(() => Host.CashPage.Confirm(order));
      Assert.True(item.IsConfirmed);
      Assert.Equal(CardTransactionType.ConfirmAuthorization, item.Transaction.Type);
      // Confirming charges the card: 1000 − 300 = 700.
      Assert.Equal(700, Balance(number));

      Capture(() => Host.CashPage.Close(order, Host.Cash));
      // A confirmed payment can't be returned, so the balance stays at 700.
      Assert.Contains(Texts.ReturnConfirmedPaymentError, Capture(() => Host.CashPage.Storno(order)));
      Assert.Equal(700, Balance(number));
    }

    [Fact]
    public void CancelAndStornoOfAnUnconfirmedPaymentByCardNumberVoidTheAuthorization() {
      ShiftOpen();
      var number = Issue(1000);
      var cancelled = NewOrder(100);
      var item = PayByNumber(cancelled, number);
      Capture(() => Host.CashPage.CancelPayments(cancelled));
      Assert.Equal(PaymentItemStatus.Cancelled, item.Status);

      var storned = NewOrder(200);
      item = PayByNumber(storned, number);
      // The box answers no, so the payment stays unconfirmed through close and storno.
      Answer(false);
      Capture(() => Host.CashPage.Confirm(storned));
      Assert.False(item.IsConfirmed);
      Capture(() => Host.CashPage.Close(storned, Host.Cash));
      Capture(() => Host.CashPage.Storno(storned));
      Assert.Equal(PaymentItemStatus.Storned, item.Status);

      // One void for the cancel and one for the storno, each with a transaction id from
      // processing; the balance is never charged.
      Assert.Equal(2, Transactions(number).Count(t => t.Type == CardTransactionType.VoidAuthorization && t.TransactionId > 0));
      Assert.Equal(1000, Balance(number));
    }

    [Fact]
    public void ThePaymentTypeRefusesWithoutASessionOrInstallationAndGivesBackTheCardNumber() {
      ShiftClosed();
      var e = Assert.Throws<ExternalPaymentTypeConfigurationException>(() => PaymentType.CreatePaymentItem(Guid.NewGuid(), Host.PlastekType));
      Assert.Equal(Texts.ClosePlastekSessionError, e.Message);

      ShiftOpen();
      // The shared host is changed here, and the `finally` block restores it for the tests that
      // follow.
      Host.TerminalSettings.Standalone = false;
      try {
        e = Assert.Throws<ExternalPaymentTypeConfigurationException>(() => PaymentType.CreatePaymentItem(Guid.NewGuid(), Host.PlastekType));
        Assert.Equal(Texts.PlastekNotStandalone, e.Details);
      } finally {
        Host.TerminalSettings.Standalone = true;
      }

      // Round trip through the V5 API: the card number given as V5 data comes back the same
      // through both getters.
      var item = PaymentType.CreatePaymentItemV5(NewOrder(10), Host.PlastekType, new V5.PlastekPaymentItemAdditionalData { PlastekCardNumber = "123456789012" });
      Assert.Equal("123456789012", ((PlastekPaymentItemAdditionalData)PaymentType.GetAdditionalData(item)).CardNumber);
      Assert.Equal("123456789012", ((V5.PlastekPaymentItemAdditionalData)PaymentType.GetAdditionalDataV5(item)).PlastekCardNumber);
    }

    [Fact]
    public void APaymentBySwipedCardPaysOutWithVatAndIsVoidedOnCancelAndReturnedOnStorno() {
      ShiftOpen();
      var number = Issue(1000);
      var order = NewOrder(200);
      var item = BySwipedCard(number);

      var text = Capture(() => Host.CashPage.Add(order, item, 200));
      Assert.Equal(2, Count(text, Texts.TaskPayOut + "\n"));
      // A swiped-card payment pays out at once: 1000 − 200 = 800.
      Assert.Equal(800, Balance(number));
      Assert.Equal(CardTransactionType.Remove, item.Transaction.Type);
      Assert.Contains(item.Transaction, Server.FrontEntities.GetAll<PlastekCardTransaction>());
      var vat = SalesUtil.GetVatSum(200, Host.PaymentSystem.Nds);
      // The VAT on the 200 sale is queued as a negative `NDS_SALES` accounting transaction.
      Assert.Contains(Server.CashServer.UpdateTasksQueueManager.Queue.OfType<AccountingTransactionData>(), a => a.Sum == -vat && a.Type == TransactionType.NDS_SALES);

      text = Capture(() => Host.CashPage.CancelPayments(order));
      Assert.Contains(Texts.TaskAbort, text);
      // Cancelling the payments aborts the pay-out and restores the full 1000.
      Assert.Equal(1000, Balance(number));

      order = NewOrder(150);
      item = BySwipedCard(number);
      Capture(() => Host.CashPage.Add(order, item, 150));
      Capture(() => Host.CashPage.Close(order, Host.Cash));
      text = Capture(() => Host.CashPage.Storno(order));
      Assert.Contains("Voided transaction: " + item.Transaction.TransactionId, text);
      Assert.Equal(1000, Balance(number));
      // After a storno the 150 comes back through one `ReturnSalesDocument` transaction.
      Assert.Single(Transactions(number), t => t.Type == CardTransactionType.ReturnSalesDocument);
    }

    [Fact]
    public void ASwipedCardWithATooSmallBalanceFailsWithProcessingsMessage() {
      ShiftOpen();
      var number = Issue(50);
      var order = NewOrder(200);

      IPaymentItem paid = null;
      // `Add` returns null when processing refuses the payment, and processing's own message is
      // printed.
      var text = Capture(() => paid = Host.CashPage.Add(order, BySwipedCard(number), 200));
      Assert.Null(paid);
      Assert.Contains("payment refused: Insufficient funds: the balance is 50.00", text);
      Assert.Equal(50, Balance(number));
    }

    [Fact]
    public void ActivationAndReplenishmentSoldAsOrderItemsActivateAndPayInAndAreUndoneOnCancel() {
      ShiftOpen();
      var newCard = NewCardNumber();
      var activation = NewOrder(0);
      // The order starts at zero, so the 500 activation item is the whole sum and becomes the new
      // card's balance.
      activation.Items.Add(ServiceItem(Host.PaymentSystem.ActivationProducts[0], 500, new PlastekActivationData(Swiped(newCard))));
      var text = Capture(() => Host.CashPage.Close(activation, Host.Cash));
      Assert.Equal(2, Count(text, Texts.TaskActivateCard + "\n"));
      Assert.Equal(500, Balance(newCard));
      Assert.Single(Transactions(newCard), t => t.Type == CardTransactionType.Activate_Card && t.Sum == 500);

      Capture(() => Host.CashPage.Storno(activation));
      // A storno of the activation blocks the card.
      Assert.Equal(PlastekCardStatus.STATUS_BLOCKED, Brarovo.Common.Plastek.PlastekProcessing.Instance.GetCardInfo(newCard).CardStatus);

      var number = Issue(100);
      var replenishment = NewOrder(0);
      replenishment.Items.Add(ServiceItem(Host.PaymentSystem.ReplenishProduct, 300, new PlastekReplenishmentData(Swiped(number))));
      Assert.Contains(Texts.TaskPayIn, Capture(() => Host.CashPage.Close(replenishment, Host.Cash)));
      // Replenishment pays in 300 on top of 100, giving 400; the storno takes it back to 100.
      Assert.Equal(400, Balance(number));
      Capture(() => Host.CashPage.Storno(replenishment));
      Assert.Equal(100, Balance(number));
      Assert.Single(Transactions(number), t => t.Type == CardTransactionType.VOID_REPLENISHMENT && t.TransactionId > 0);
    }

    [Fact]
    public void TheProcessorsRefuseAnOrderWithAPlastekPayment() {
      ShiftOpen();
      var order = NewOrder(100);
      PayByNumber(order, Issue(500));
      var data = new PlastekReplenishmentData(new PlastekCard("123456789012"));

      // The replenishment processor refuses an order that already holds a Plastek payment.
      var e = Assert.Throws<ValidationException>(() => Server.PaymentActions.GetProcessor(data).ValidateOrder(Host.PaymentSystem.ReplenishProduct, order));
      Assert.Equal(string.Format(Texts.ErrorOrderContainsPlastekTypeItem, Host.PaymentSystem.ReplenishProduct.Name, Host.PlastekType.Name), e.Message);
    }

    [Fact]
    public void ValidateOrderRefusesAZeroSumWithoutReplenishmentTwoByNumberPaymentsWithReplenishmentAndASumOverThePayablePart() {
      ShiftOpen();
      var type = PaymentType;
      Func<PlastekPaymentItem> byNumber = () => (PlastekPaymentItem)type.CreatePaymentItem(Guid.NewGuid(), Host.PlastekType,
        new PlastekPaymentItemAdditionalData { CardNumber = "123456789012" });

      var zero = byNumber();
      // A payment by number with a zero sum needs a replenishment item of non-zero cost in the
      // order.
      var e = Assert.Throws<ValidationException>(() => zero.ValidateOrder(NewOrder(100)));
      Assert.Equal(Texts.OrderShouldContainPlastekReplenishItemsWithNonZeroCostIfPlastekPaymentSumIsZeroErrorMessage, e.Message);

      var order = NewOrder(100);
      // This replenishment item has no price, so it adds nothing to the order's 100.
      order.Items.Add(new OrderItem(Guid.NewGuid(), Host.PaymentSystem.ReplenishProduct, null, null));
      var first = byNumber();
      first.Sum = 150;
      order.Payments.Add(first);
      e = Assert.Throws<ValidationException>(() => first.ValidateOrder(order));
      // A sum of 150 is refused, and the message names 100 as the limit.
      Assert.Equal(string.Format(Texts.PlastekPaymentItemSumCannotExceedValueFormat, 100m), e.Message);

      // A second payment by number with replenishment present triggers a different error, even for
      // the same `first` item.
      order.Payments.Add(byNumber());
      e = Assert.Throws<ValidationException>(() => first.ValidateOrder(order));
      Assert.Equal(Texts.MoreThanOnePlastekPaymentItemsWithReplenishExist, e.Message);
    }

    [Fact]
    public void ValidateSumTakesASumThatTheBalanceOfAnActiveCardCovers() {
      ShiftOpen();
      var number = Issue(300);
      var order = NewOrder(500);
      var item = (PlastekPaymentItem)PaymentType.CreatePaymentItem(Guid.NewGuid(), Host.PlastekType, new PlastekPaymentItemAdditionalData { CardNumber = number });

      // An empty string means the sum is valid; a 300 balance covers 300 but not 301.
      Assert.Equal(string.Empty, item.ValidateSum(order, 300));
      Assert.Equal(Texts.PlastekInsufficientFunds, item.ValidateSum(order, 301));

      Capture(() => PlastekDriverHelper.LockCard(Swiped(number)));
      string error = null;
      // A locked card prints the inactive-card message, while `ValidateSum` returns the
      // insufficient-funds text.
      Assert.Contains(Texts.PlastekCardIsInactive, Capture(() => error = item.ValidateSum(order, 10)));
      Assert.Equal(Texts.PlastekInsufficientFunds, error);
    }
  }
}
