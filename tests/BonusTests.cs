/*
 * Checks the bonus that a Plastek card swipe adds to the order being edited, and what happens to
 * that bonus when the order closes and when it is reversed. A test swipes a card while an order is
 * open, which puts a bonus item on the order or prints a warning. Closing the order then runs the
 * bonus at processing and queues an `OrderBonusEventData` for the back office. A storno reverses
 * the bonus and queues a cancelled event. All tests share the one host from `Plastek`, so each
 * test first sets the shift state it needs.
 */
using System.Linq;
using Brarovo.CashServer.PaymentSystem.Plastek.Bonus;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.Common.Plastek;
using Brarovo.Data;
using Brarovo.Front.Controllers;
using Xunit;
using static Brarovo.CashServer.PaymentSystem.Plastek.Tests.Plastek;
using Texts = Brarovo.Front.Localization.Resources.PlastekLocalResources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Tests {
  public sealed class BonusTests {
    /// <summary>
    /// Never ends editing, so the swipe reaches the open order; callers that don't close the order
    /// call `EndEditing` themselves. Whatever the swipe prints comes back through `text`.
    /// </summary>
    private static Order OrderWithSwipe(decimal sum, string number, out string text) {
      var order = Host.CashPage.StartOrder(Host.Goods, sum);
      text = Capture(() => CardProcessor.Instance.Swipe(Track(number)));
      return order;
    }

    /// <summary>
    /// The update queue is shared and grows across tests, so events are filtered by order id to see
    /// only this order's events.
    /// </summary>
    private static OrderBonusEventData[] BonusEvents(Order order) {
      return Server.CashServer.UpdateTasksQueueManager.Queue.OfType<OrderBonusEventData>().Where(e => e.OrderId == order.Id).ToArray();
    }

    [Fact]
    public void ANewCardSwipedDuringAnOrderIsActivatedWithTheBonusWhenTheOrderCloses() {
      ShiftOpen();
      var number = NewCardNumber();
      string text;
      // A new, unissued card swiped on a 600 order gets the activation bonus item.
      var order = OrderWithSwipe(600, number, out text);
      Assert.Equal(Texts.PlastekBonusCardActivate, Assert.Single(order.BonusItems).Name);

      text = Capture(() => Host.CashPage.Close(order, Host.Cash));
      Assert.Contains(Texts.TaskActivateBonus, text);
      Assert.Equal(PlastekCardStatus.STATUS_ACTIVE, PlastekProcessing.Instance.GetCardInfo(number).CardStatus);
      var bonusEvent = Assert.Single(BonusEvents(order));
      // The event carries a bonus of 30 for the 600 order.
      Assert.Equal(30, bonusEvent.BonusSum);
      Assert.Equal(number, bonusEvent.CardNumber);
      Assert.False(bonusEvent.IsCancelled);
    }

    [Fact]
    public void AnActiveCardGetsAPayInAndABlockedCardOrASmallOrderOnlyAWarning() {
      ShiftOpen();
      string text;
      // A card issued active with a zero balance gets the pay-in bonus instead.
      var order = OrderWithSwipe(100, Issue(0), out text);
      Assert.Equal(Texts.PlastekBonusCardPayIn, Assert.Single(order.BonusItems).Name);

      var blocked = Issue(0);
      Capture(() => PlastekDriverHelper.LockCard(Swiped(blocked)));
      order = OrderWithSwipe(100, blocked, out text);
      Assert.Empty(order.BonusItems);
      Assert.Contains(Texts.CardStatusBlocked, text);
      Assert.Contains("Card " + blocked, text);

      // A new card on a 100 order gets no bonus, because activation needs at least 500 (see the
      // `Validate` test below).
      order = OrderWithSwipe(100, NewCardNumber(), out text);
      Assert.Empty(order.BonusItems);
      Assert.Contains(string.Format(Texts.PlastekBonusErrorFormat, Texts.PlastekBonusErrorOrderSum), text);
      Host.CashPage.EndEditing();
    }

    [Fact]
    public void NoOpenPlastekSessionMakesTheSwipeWarn() {
      ShiftClosed();
      string text;
      var order = OrderWithSwipe(600, NewCardNumber(), out text);
      Host.CashPage.EndEditing();

      Assert.Empty(order.BonusItems);
      Assert.Contains(string.Format(Texts.PlastekBonusErrorFormat, Texts.ClosePlastekSessionError), text);
    }

    /// <summary>
    /// The `false` flag builds the activation bonus and the `true` flag the pay-in bonus, as the
    /// item names in the tests above show.
    /// </summary>
    [Fact]
    public void ValidateRefusesAnActivationBelowTheActivationProductPrice() {
      var activation = new PlastekBonusCard(Swiped(NewCardNumber()), false);

      // The activation threshold is inclusive: 499 is refused and 500 is accepted.
      Assert.False(activation.Validate(499));
      Assert.True(activation.Validate(500));
      // The pay-in bonus accepts even a sum of 1.
      Assert.True(new PlastekBonusCard(Swiped(NewCardNumber()), true).Validate(1));
    }

    [Fact]
    public void CancellingTheClosedOrderUndoesEachKindOfBonus() {
      ShiftOpen();
      string text;
      var activated = NewCardNumber();
      var order = OrderWithSwipe(600, activated, out text);
      Capture(() => Host.CashPage.Close(order, Host.Cash));
      Capture(() => Host.CashPage.Storno(order));
      // Reversing an activation blocks the card rather than leaving it unissued.
      Assert.Equal(PlastekCardStatus.STATUS_BLOCKED, PlastekProcessing.Instance.GetCardInfo(activated).CardStatus);
      Assert.True(BonusEvents(order).Last().IsCancelled);

      var paidIn = Issue(0);
      order = OrderWithSwipe(200, paidIn, out text);
      Capture(() => Host.CashPage.Close(order, Host.Cash));
      // A 200 order pays in 10, and the storno takes the balance back to 0.
      Assert.Equal(10, Balance(paidIn));
      Capture(() => Host.CashPage.Storno(order));
      Assert.Equal(0, Balance(paidIn));
      Assert.True(BonusEvents(order).Last().IsCancelled);

      var byNumber = Issue(0);
      order = NewOrder(200);
      // This card is built from its number alone, not parsed from a track, so it goes through
      // authorization on close.
      var bonus = new PlastekBonusCard(new PlastekCard(byNumber), true);
      order.BonusItems.Add(bonus);
      text = Capture(() => Host.CashPage.Close(order, Host.Cash));
      Assert.Contains(Texts.TaskAuthorization, text);
      ShiftClosed();
      // With the shift closed the storno can't reach processing, so the last event is still not
      // cancelled; after the shift reopens, a second storno cancels it.
      Capture(() => Host.CashPage.Storno(order));
      Assert.False(BonusEvents(order).Last().IsCancelled);
      ShiftOpen();
      Capture(() => Host.CashPage.Storno(order));
      Assert.True(BonusEvents(order).Last().IsCancelled);
      // The date range is wide enough to cover any operation made during the run.
      var operations = (PlastekOperationsReportResult)PlastekDriverHelper.GetOperationsReportResult("2000-01-01 00:00:00", "2100-01-01 00:00:00");
      Assert.Contains(operations.Report, o => o.CardNumber == byNumber && o.OperationType == 74);
    }
  }
}
