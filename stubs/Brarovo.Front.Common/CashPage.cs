// Stands in for the host (Brarovo Front): what the front does with an order while it is edited, paid, closed,
// cancelled and storned. It calls what plug-ins registered or overrode, and nothing of theirs.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data.Payment;
using Brarovo.CashServer.Services.EntityBuilders;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Front.Api.V5.UI;

namespace Brarovo.Front.Main {
  public sealed class CashPage : IOrderMultiSaver {
    private readonly ICashRegister cashRegister;
    private readonly IUser cashier;
    private Order editedOrder;

    public CashPage(ICashRegister cashRegister, IUser cashier) {
      this.cashRegister = cashRegister;
      this.cashier = cashier;
    }

    private static ServiceFactory Services => ServiceFactory.Instance;
    private ICafeSession CafeSession => Services.CafeSessions[cashRegister];

    /// <summary>A new order with one item; while it is edited the payment actions may add bonus items to it.</summary>
    public Order StartOrder(IProduct product, decimal price) {
      var holder = Services.Orders.GetNewOrder(cashier, Services.Orders.TryGetDefaultOrderType(null));
      var order = (Order)holder.Target;
      Services.Orders.AddGuest(order, string.Empty);
      Services.Orders.AddItem(order, new OrderItem(Guid.NewGuid(), product, null, null) { FixedPrice = price, GuestId = order.Guests[0].Id });
      EndEditing();
      editedOrder = order;
      foreach (var action in Services.PaymentActions.Actions) {
        action.BonusItemAdded += AddBonusItem;
        action.SubscribeToCardSlide(order);
      }
      return order;
    }

    /// <summary>Ends the editing of the order: the payment actions no longer add bonus items to it.</summary>
    public void EndEditing() {
      foreach (var action in Services.PaymentActions.Actions) {
        action.BonusItemAdded -= AddBonusItem;
        action.UnSubscribeToCardSlide();
      }
      editedOrder = null;
    }

    /// <summary>
    /// Adds a payment of a plug-in's payment type, created from its additional data, with the entered sum (the
    /// order's rest when none) once the payment item accepts it, and processes it.
    /// </summary>
    public IPaymentItem Pay(Order order, NonCashPaymentType type, IExternalPaymentItemAdditionalData data, decimal? sum) {
      IPaymentItem paymentItem;
      try {
        paymentItem = type.ExternalType.CreatePaymentItem(Guid.NewGuid(), type, data);
      } catch (BrarovoException e) {
        return Refuse(e.Message);
      }
      var initializable = paymentItem as IInitializablePaymentItem;
      if (initializable != null && !initializable.Initialize(order, PaymentCreationPath.Api, false, false)) {
        return Refuse("the payment was not initialized");
      }
      var newSum = sum ?? Services.Orders.GetResultSum(order) - order.GetPaymentItems().Sum(p => p.Sum);
      var error = ((PaymentItem)paymentItem).ValidateSum(order, newSum);
      return error.IsNullOrEmpty() ? Add(order, paymentItem, newSum) : Refuse(error);
    }

    /// <summary>Adds a payment item with its sum to the order and processes it.</summary>
    public IPaymentItem Add(Order order, IPaymentItem paymentItem, decimal sum) {
      var item = (PaymentItem)paymentItem;
      item.Sum = sum;
      order.Payments.Add(item);
      try {
        item.ValidateOrder(order);
        ((ICardPaymentItem)item).Process(order, new LockedObjectsToken(order.Id), CafeSession, cashier, this);
      } catch (BrarovoException e) {
        order.Payments.Remove(item);
        return Refuse(e.Message);
      }
      Services.FrontEntities.Save(order);
      Console.WriteLine("[host] paid {0:0.00} by {1}", item.Sum, item.Type.Name);
      return item;
    }

    /// <summary>Confirms the order's payments that the cashier confirms.</summary>
    public void Confirm(Order order) {
      foreach (var item in order.GetPaymentItems().OfType<IConfirmable>().Where(i => !i.IsConfirmed)) {
        item.ConfirmCardByNumber();
        ((ICardPaymentItem)item).SaveTransaction();
        Console.WriteLine("[host] payment {0}", item.IsConfirmed ? "confirmed" : "not confirmed");
      }
    }

    /// <summary>Cancels the payments of an order that is not closed.</summary>
    public void CancelPayments(Order order) {
      foreach (var item in order.GetPaymentItems().OfType<ICardPaymentItem>().Where(i => i.Status == PaymentItemStatus.Processed).ToList()) {
        Try("payment cancelled", () => item.Cancel(order, CafeSession, cashier));
      }
    }

    /// <summary>
    /// Closes the order: checks its bonus items, pays the rest in cash, processes its service items, completes its
    /// card payments and gives its bonuses. False when it does not close.
    /// </summary>
    public bool Close(Order order, IPaymentType cash) {
      var sum = Services.Orders.GetResultSum(order);
      if (order.BonusItems.Any(b => !b.Validate(sum))) {
        Console.WriteLine("[host] the order is not closed: a bonus is not valid");
        return false;
      }
      foreach (var entry in order.Items.OfType<IServiceOrderItem>().Where(i => i.Data != null)) {
        var processor = Services.PaymentActions.GetProcessor(entry.Data);
        try {
          processor.ValidateOrder(entry.Dish, order);
          processor.Process(entry, order, CafeSession?.Id);
        } catch (BrarovoException e) {
          Console.WriteLine("[host] the order is not closed: " + e.Message);
          return false;
        }
      }
      var rest = sum - order.GetPaymentItems().Sum(p => p.Sum);
      if (rest > 0) {
        order.Payments.Add(new CashPaymentItem(cash, rest));
      }
      order.CloseInfo = new OrderCloseInfo(DateTime.Now);
      foreach (var item in order.GetPaymentItems().OfType<PaymentItem>().Where(p => p.Type.TransactionType == TransactionType.CARD)) {
        var transaction = new CardOrderTransaction(item.Sum);
        item.CompleteOrderTransaction(transaction);
        Console.WriteLine("[host] card payment {0:0.00}: {1} {2}", transaction.Sum, transaction.CardTypeName, transaction.CardNumber);
      }
      EndEditing();
      var closeParameters = new OrderCloseParameters(cashier);
      foreach (var bonus in order.BonusItems) {
        bonus.Process(order, closeParameters);
      }
      Services.FrontEntities.Save(order);
      Console.WriteLine("[host] order closed: {0:0.00}", sum);
      return true;
    }

    /// <summary>Cancels a closed order: storns its payments, cancels its service items and its bonus items.</summary>
    public void Storno(Order order) {
      foreach (var item in order.GetPaymentItems().OfType<ICardPaymentItem>().Where(i => i.Status == PaymentItemStatus.Processed).ToList()) {
        Try("payment storned", () => item.Storno(order, CafeSession, cashier));
      }
      foreach (var entry in order.Items.OfType<IServiceOrderItem>().Where(i => i.Data != null)) {
        Try("service item cancelled", () => Services.PaymentActions.GetProcessor(entry.Data).Cancel(entry, order, CafeSession?.Id));
      }
      foreach (var bonus in order.BonusItems) {
        bonus.Cancel(order);
      }
      Console.WriteLine("[host] order cancelled");
    }

    void IOrderMultiSaver.Save(IBaseOrder order) { Services.FrontEntities.Save((Entity)order); }

    private void AddBonusItem(object sender, EventArgs<BaseBonusItem> e) {
      editedOrder.BonusItems.Add(e.Value);
      Console.WriteLine("[host] bonus item added: " + e.Value.Name);
    }

    private static void Try(string done, Action action) {
      try {
        action();
        Console.WriteLine("[host] " + done);
      } catch (BrarovoException e) {
        Console.WriteLine("[host] refused: " + e.Message);
      }
    }

    private static IPaymentItem Refuse(string reason) {
      Console.WriteLine("[host] payment refused: " + reason);
      return null;
    }
  }
}
