// Stands in for the host (Brarovo cash server): orders, their items, prices and payments.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.LockInfo;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data.Payment;
using Brarovo.CashServer.Services.Data.PriceList;
using Brarovo.CashServer.Services.EntityBuilders;
using Brarovo.CashServer.Services.EntityBuilders.Orders;
using Brarovo.CashServer.Services.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Front.Api.V5.UI;
using log4net;

namespace Brarovo.CashServer.Services.Data {
  public interface IProduct {
    Guid Id { get; }
    string Name { get; }
    decimal SalePrice { get; }
    string Category { get; }
  }

  public sealed class Product : Entity, IProduct {
    public Product(string name, decimal salePrice) {
      Name = name;
      SalePrice = salePrice;
    }

    public string Name { get; }
    public decimal SalePrice { get; }
    public string Category { get; set; }
  }

  public interface IPaymentSystem {
    Guid Id { get; }
    string Name { get; }
    decimal Nds { get; }
    IProduct ReplenishProduct { get; }
    IList<IProduct> ActivationProducts { get; }
  }

  public sealed class PaymentSystem : Entity, IPaymentSystem {
    public PaymentSystem(string name) { Name = name; }

    public string Name { get; }
    public decimal Nds { get; set; }
    public IProduct ReplenishProduct { get; set; }
    public IList<IProduct> ActivationProducts { get; } = new List<IProduct>();
  }

  public interface IPaymentType {
    string Name { get; }
    bool PrintCheque { get; }
    TransactionType TransactionType { get; }
    bool IsIncompatibleWithProduct(IProduct product);
  }

  public sealed class CashPaymentType : Entity, IPaymentType {
    public CashPaymentType(string name) { Name = name; }

    public string Name { get; }
    public bool PrintCheque => true;
    public TransactionType TransactionType => TransactionType.CASH;

    public bool IsIncompatibleWithProduct(IProduct product) { return false; }
  }

  public interface INonCashPaymentType : IPaymentType {
    IPaymentSystem PaymentSystem { get; }
  }

  public enum PaymentItemStatus { NotPrepared, NeedRefresh, Processed, Deleting, Cancelled, Storned }

  public interface IPaymentItem {
    Guid Id { get; }
    IPaymentType Type { get; }
    IPaymentType BaseType { get; }
    decimal Sum { get; set; }
    PaymentItemStatus Status { get; }
  }

  /// <summary>The base of the payment items of an order.</summary>
  public abstract class PaymentItem : Entity, IPaymentItem {
    protected static readonly ILog Log = LogManager.GetLogger(typeof(PaymentItem));

    protected PaymentItem() { }

    protected PaymentItem(Guid id, IPaymentType paymentType, decimal sum) : base(id) {
      Type = paymentType;
      Sum = sum;
    }

    public IPaymentType Type { get; private set; }
    public IPaymentType BaseType => Type;
    public decimal Sum { get; set; }
    public bool Prepay { get; set; }
    public PaymentItemStatus Status { get; protected set; }
    public ICheque Cheque { get; protected set; }
    public virtual bool AsyncProcessSupported => true;

    public virtual void ValidateOrder(IBaseOrder order) {
      if (Sum < 0) {
        throw new ValidationException("A payment sum can't be negative");
      }
    }

    public virtual string ValidateSum(IBaseOrder order, decimal newSum) { return string.Empty; }

    public virtual void CompleteOrderTransaction(IOrderPaymentTransaction orderPaymentTransaction) { }
  }

  public sealed class CashPaymentItem : PaymentItem {
    public CashPaymentItem(IPaymentType type, decimal sum) : base(Guid.NewGuid(), type, sum) { Status = PaymentItemStatus.Processed; }
  }

  /// <summary>
  /// A payment by a card: the host creates its card transactions, runs processing, cancel and storno through the
  /// overrides, and saves each completed transaction as a front entity.
  /// </summary>
  public abstract class CardPaymentItem<TTransaction> : PaymentItem, ICardPaymentItem where TTransaction : Entity {
    protected CardPaymentItem() { }

    protected CardPaymentItem(Guid id, IPaymentType paymentType, decimal sum) : base(id, paymentType, sum) { }

    public TTransaction Transaction { get; private set; }

    public IPaymentSystem PaymentSystem => ((INonCashPaymentType)Type).PaymentSystem;

    protected abstract TTransaction CreateTransaction(CardTransactionType type, Guid sessionId);

    protected abstract void PerformTransaction(IBaseOrderBuilder orderBuilder, ILockedObjectsToken token, ICafeSession cafeSession, IUser cashier,
      Action<string> changeProgressBarMessage = null);

    protected abstract void PerformCancelTransaction(IBaseOrder order, TTransaction cancelTransaction, ICafeSession cafeSession, IUser cashier,
      Action<string> changeProgressBarMessage = null);

    protected abstract void PerformStorningTransaction(IBaseOrder order, TTransaction stornoTransaction, ICafeSession cafeSession, IUser cashier,
      Action<string> changeProgressBarMessage = null);

    protected virtual void ExecuteProcessingOperation(IBaseOrderBuilder orderBuilder, ILockedObjectsToken token, ICafeSession cafeSession, IUser cashier,
      IOrderMultiSaver orderSaver, Action<string> changeProgressBarMessage = null) {
      Transaction = CreateTransaction(CardTransactionType.Remove, cafeSession.Id);
      PerformTransaction(orderBuilder, token, cafeSession, cashier, changeProgressBarMessage);
      Status = PaymentItemStatus.Processed;
      ServiceFactory.Instance.FrontEntities.Save(Transaction);
    }

    /// <summary>Processes the payment (the host's call when the cashier pays).</summary>
    public void Process(IBaseOrderBuilder orderBuilder, ILockedObjectsToken token, ICafeSession cafeSession, IUser cashier, IOrderMultiSaver orderSaver) {
      ExecuteProcessingOperation(orderBuilder, token, cafeSession, cashier, orderSaver);
    }

    /// <summary>Saves the payment's transaction again after it changed (a confirmation).</summary>
    public void SaveTransaction() { ServiceFactory.Instance.FrontEntities.Save(Transaction); }

    /// <summary>Cancels the payment of an order that is not closed.</summary>
    public void Cancel(IBaseOrder order, ICafeSession cafeSession, IUser cashier) {
      var cancelTransaction = CreateTransaction(CardTransactionType.CancelOrder, cafeSession.Id);
      PerformCancelTransaction(order, cancelTransaction, cafeSession, cashier);
      Status = PaymentItemStatus.Cancelled;
      ServiceFactory.Instance.FrontEntities.Save(cancelTransaction);
    }

    /// <summary>Storns the payment of a closed order.</summary>
    public void Storno(IBaseOrder order, ICafeSession cafeSession, IUser cashier) {
      var stornoTransaction = CreateTransaction(CardTransactionType.ReturnSalesDocument, cafeSession.Id);
      PerformStorningTransaction(order, stornoTransaction, cafeSession, cashier);
      Status = PaymentItemStatus.Storned;
      ServiceFactory.Instance.FrontEntities.Save(stornoTransaction);
    }
  }

  /// <summary>What the host calls on a payment by a card.</summary>
  public interface ICardPaymentItem : IPaymentItem {
    void Process(IBaseOrderBuilder orderBuilder, ILockedObjectsToken token, ICafeSession cafeSession, IUser cashier, IOrderMultiSaver orderSaver);
    void SaveTransaction();
    void Cancel(IBaseOrder order, ICafeSession cafeSession, IUser cashier);
    void Storno(IBaseOrder order, ICafeSession cafeSession, IUser cashier);
  }

  /// <summary>A payment item whose data the host asks for before adding it to an order.</summary>
  public interface IInitializablePaymentItem {
    bool Initialize(IBaseOrderBuilder orderBuilder, PaymentCreationPath paymentCreationPath, bool force, bool interactive,
      Brarovo.Framework.Common.CardProcessor.ICardInfo card = null);

    bool Edit(Brarovo.CashServer.Services.EntityBuilders.Deliveries.IDeliveryOrderBuilder order, ICustomer customer, bool force);
  }

  /// <summary>A payment item whose payment the cashier confirms.</summary>
  public interface IConfirmable {
    bool IsConfirmed { get; }

    void ConfirmCardByNumber();
  }

  public interface ICustomer {
    string Name { get; }
  }

  public interface IReport {
    string Id { get; }
    string Name { get; }
    string Category { get; }
    bool IsReportVisible { get; }
    bool HasSettingsDialog { get; }
    bool IsOneTime { get; }
    bool ShowSettingsDialog(bool canCancelSettings = true);
    void Calculate();
    System.Xml.Linq.XElement GetMarkup();
    bool PrintOnSessionClose(ICashRegister cashRegister);
  }
}

namespace Brarovo.Data {
  /// <summary>A non-cash payment type of the back office; a plug-in may resolve its payment items.</summary>
  public sealed class NonCashPaymentType : Entity, INonCashPaymentType {
    private static readonly Dictionary<string, IExternalNonCashPaymentType> External = new Dictionary<string, IExternalNonCashPaymentType>();

    public NonCashPaymentType(string name, IPaymentSystem paymentSystem) {
      Name = name;
      PaymentSystem = paymentSystem;
    }

    public string Name { get; }
    public IPaymentSystem PaymentSystem { get; }
    public bool PrintCheque { get; set; } = true;
    public TransactionType TransactionType => ExternalType?.TransactionType ?? TransactionType.CARD;
    public IExternalNonCashPaymentType ExternalType => PaymentSystem != null && External.ContainsKey(PaymentSystem.Name) ? External[PaymentSystem.Name] : null;

    public bool IsIncompatibleWithProduct(IProduct product) { return PaymentSystem != null && Equals(product, PaymentSystem.ReplenishProduct); }

    public static void RegisterExternalPaymentType(string paymentSystemName, IExternalNonCashPaymentType type) { External[paymentSystemName] = type; }

    public static IExternalNonCashPaymentType GetExternalPaymentType(string paymentSystemName) {
      IExternalNonCashPaymentType type;
      return External.TryGetValue(paymentSystemName, out type) ? type : null;
    }
  }
}

namespace Brarovo.CashServer.Services.Data.LockInfo {
  /// <summary>The locks that an operation on orders holds.</summary>
  public interface ILockedObjectsToken {
    IList<Guid> LockedIds { get; }
  }
}

namespace Brarovo.CashServer.Services.EntityBuilders {
  /// <summary>Saves the orders that an operation changed.</summary>
  public interface IOrderMultiSaver {
    void Save(IBaseOrder order);
  }
}

namespace Brarovo.CashServer.Services.EntityBuilders.Orders {
  public interface IBaseOrderBuilder : IBaseOrder {
    IList<Guest> Guests { get; }
    RestaurantSection RestaurantSection { get; }
    IBaseOrder ToBaseOrder();
  }
}

namespace Brarovo.CashServer.Services.EntityBuilders.Deliveries {
  public interface IDeliveryOrderBuilder : IBaseOrderBuilder { }
}

namespace Brarovo.CashServer.Services.Data.Orders {
  public interface IServiceOrderItemData {
    IServiceOrderItemData Clone();
  }

  public interface IDishOrderEntry {
    Guid Id { get; }
    IProduct Dish { get; }
    decimal Amount { get; }
    decimal? FixedPrice { get; }
  }

  public interface IServiceOrderItem : IDishOrderEntry {
    IPaymentSystem PaymentSystem { get; }
    IServiceOrderItemData Data { get; }
  }

  public interface IServiceOrderItemBuilder : IServiceOrderItem {
    new decimal Amount { get; set; }
    Guid GuestId { get; set; }
    CookingPlaceType CookingPlaceType { get; set; }
    CookingPlace CookingPlace { get; set; }
    IList<CookingPlace> AdditionalCookingPlaces { get; set; }
    DateTime? CookingStartTime { get; set; }
    int ServeGroupNumber { get; set; }
  }

  public interface IOrderPaymentTransaction {
    decimal Sum { get; }
  }

  public interface IOrderCloseParameters {
    IUser Cashier { get; }
  }

  public sealed class OrderCloseParameters : IOrderCloseParameters {
    public OrderCloseParameters(IUser cashier) { Cashier = cashier; }

    public IUser Cashier { get; }
  }

  public sealed class OrderCloseInfo {
    public OrderCloseInfo(DateTime closeTime) { CloseTime = closeTime; }

    public DateTime CloseTime { get; }
  }

  public sealed class Guest {
    public Guest(string name) { Name = name; }

    public Guid Id { get; } = Guid.NewGuid();
    public string Name { get; }
  }

  public sealed class RestaurantSection {
    public RestaurantSection(string name) { Name = name; }

    public string Name { get; }
  }

  public sealed class CookingPlaceType {
    public CookingPlaceType(string name) { Name = name; }

    public string Name { get; }

    public Tuple<CookingPlace, IList<CookingPlace>> GetCookingPlace(RestaurantSection section) {
      return Tuple.Create(new CookingPlace(Name + " (" + section.Name + ")"), (IList<CookingPlace>)new List<CookingPlace>());
    }
  }

  public sealed class CookingPlace {
    public CookingPlace(string name) { Name = name; }

    public string Name { get; }
  }

  public sealed class Table {
    public Table(string name) { Name = name; }

    public string Name { get; }
  }

  public sealed class TablesList : List<Table> {
    public TablesList(params Table[] tables) : base(tables) { }
  }

  public sealed class OrderType {
    public OrderType(string name) { Name = name; }

    public string Name { get; }
  }

  public sealed class Discounts {
    public FixedAppliedDiscounts FixedAppliedDiscounts { get; } = new FixedAppliedDiscounts();
  }

  /// <summary>Fixed discounts applied to the order's items.</summary>
  public sealed class FixedAppliedDiscounts {
    private readonly Dictionary<IDishOrderEntry, decimal> sums = new Dictionary<IDishOrderEntry, decimal>();

    public void Apply(IDishOrderEntry entry, decimal sum) { sums[entry] = sum; }

    public decimal GetDiscountSumFor(IDishOrderEntry entry) {
      decimal sum;
      return sums.TryGetValue(entry, out sum) ? sum : decimal.Zero;
    }
  }

  public interface IBaseOrder {
    Guid Id { get; }
    IList<IDishOrderEntry> Items { get; }
    Discounts Discounts { get; }
    OrderCloseInfo CloseInfo { get; }
    IEnumerable<IPaymentItem> GetPaymentItems();
  }

  public interface IBaseOrderEntity : IBaseOrder { }

  /// <summary>An order: its items, guests, payments and bonus items.</summary>
  public sealed class Order : Entity, IBaseOrderBuilder, IBaseOrderEntity {
    public Order(IUser waiter, RestaurantSection section) {
      Waiter = waiter;
      RestaurantSection = section;
    }

    public IUser Waiter { get; }
    public IList<IDishOrderEntry> Items { get; } = new List<IDishOrderEntry>();
    public IList<Guest> Guests { get; } = new List<Guest>();
    public IList<IPaymentItem> Payments { get; } = new List<IPaymentItem>();
    public IList<BaseBonusItem> BonusItems { get; } = new List<BaseBonusItem>();
    public RestaurantSection RestaurantSection { get; }
    public Discounts Discounts { get; } = new Discounts();
    public OrderCloseInfo CloseInfo { get; set; }
    public bool IsBilled { get; set; }

    public IEnumerable<IPaymentItem> GetPaymentItems() { return Payments.Where(p => p.Status != PaymentItemStatus.Deleting && p.Status != PaymentItemStatus.Cancelled).ToList(); }

    public IBaseOrder ToBaseOrder() { return this; }
  }

  /// <summary>An order item; a service item carries data that a registered processor handles.</summary>
  public class OrderItem : IServiceOrderItemBuilder {
    public OrderItem(Guid id, IProduct dish, IPaymentSystem paymentSystem, IServiceOrderItemData data) {
      Id = id;
      Dish = dish;
      PaymentSystem = paymentSystem;
      Data = data;
    }

    public Guid Id { get; }
    public IProduct Dish { get; }
    public IPaymentSystem PaymentSystem { get; }
    public IServiceOrderItemData Data { get; }
    public decimal Amount { get; set; } = decimal.One;
    public decimal? FixedPrice { get; set; }
    public string Category { get; set; }
    public Guid GuestId { get; set; }
    public Guid ItemSaleEventId { get; set; }
    public Guid ItemCookingEventId { get; set; }
    public CookingPlaceType CookingPlaceType { get; set; }
    public CookingPlace CookingPlace { get; set; }
    public IList<CookingPlace> AdditionalCookingPlaces { get; set; }
    public DateTime? CookingStartTime { get; set; }
    public DateTime? DeliverTime { get; set; }
    public int ServeGroupNumber { get; set; }
    public bool IsPrinted { get; set; }
  }
}

namespace Brarovo.CashServer.Services.Data.PriceList {
  public sealed class OrderItemPriceInfo {
    public OrderItemPriceInfo(decimal cost, decimal payableAmount) {
      Cost = cost;
      PayableAmount = payableAmount;
    }

    public decimal Cost { get; }
    public decimal PayableAmount { get; }
  }

  public interface IOrderPrices {
    OrderItemPriceInfo this[IDishOrderEntry entry] { get; }
  }

  internal sealed class OrderPrices : IOrderPrices {
    public OrderItemPriceInfo this[IDishOrderEntry entry] =>
      new OrderItemPriceInfo((entry.FixedPrice ?? entry.Dish.SalePrice) * entry.Amount, entry.Amount);
  }
}

namespace Brarovo.CashServer.Services {
  public sealed class PriceListService {
    /// <summary>Prices of the order's items: the fixed price, else the sale price, times the amount.</summary>
    public IOrderPrices CalculateOrGetFixedPriceInfos(IBaseOrder order) { return new OrderPrices(); }
  }

  public sealed class OrderHolder : IDisposable {
    public OrderHolder(Order target, bool isSuccessLock) {
      Target = target;
      IsSuccessLock = isSuccessLock;
      LockedObjects = new LockedObjectsToken(target.Id);
    }

    public bool IsSuccessLock { get; }
    public IBaseOrderBuilder Target { get; }
    public Brarovo.CashServer.LockInfo.ILockedObjectsToken LockedObjects { get; }

    public void Dispose() { LockedObjects.LockedIds.Clear(); }
  }

  public sealed class LockedObjectsToken : Brarovo.CashServer.LockInfo.ILockedObjectsToken {
    public LockedObjectsToken(params Guid[] ids) { LockedIds = new List<Guid>(ids); }

    public IList<Guid> LockedIds { get; }
  }

  /// <summary>Orders of the front.</summary>
  public sealed class OrdersService {
    public RestaurantSection DefaultSection { get; set; } = new RestaurantSection("Hall");
    public Table DefaultTable { get; set; } = new Table("1");
    public OrderType DefaultOrderType { get; set; } = new OrderType("Common");

    public Table GetDefaultTable() { return DefaultTable; }

    public OrderType TryGetDefaultOrderType(Table table) { return DefaultOrderType; }

    public OrderHolder GetNewOrder(IUser user, OrderType orderType) { return GetNewOrder(user, new TablesList(DefaultTable), orderType); }

    public OrderHolder GetNewOrder(IUser user, TablesList tables, OrderType orderType) {
      var order = new Order(user, DefaultSection);
      ServiceFactory.Instance.FrontEntities.Save(order);
      return new OrderHolder(order, true);
    }

    public void AddGuest(IBaseOrderBuilder order, string name) { order.Guests.Add(new Guest(name)); }

    public IServiceOrderItemBuilder GetNewProductOrderItem(Guid id, IProduct product, RestaurantSection section) {
      return new OrderItem(id, product, null, null);
    }

    public void AddItem(IBaseOrderBuilder order, IServiceOrderItemBuilder item) { order.Items.Add(item); }

    public IEnumerable<IDishOrderEntry> GetNotPrintedItems(IBaseOrderBuilder order) {
      return order.Items.Where(i => !(i is OrderItem) || !((OrderItem)i).IsPrinted).ToList();
    }

    public void SetCookingStarted(IServiceOrderItemBuilder item, DateTime time, bool print, bool force) { item.CookingStartTime = time; }

    public void SetDeliverTime(IServiceOrderItemBuilder item, DateTime time, bool force) {
      var orderItem = item as OrderItem;
      if (orderItem != null) {
        orderItem.DeliverTime = time;
      }
    }

    /// <summary>The order's sum: its items' costs less their discounts.</summary>
    public decimal GetResultSum(IBaseOrder order) {
      var prices = ServiceFactory.Instance.PriceList.CalculateOrGetFixedPriceInfos(order);
      return order.Items.WithIncludedChildren().Sum(i => prices[i].Cost - order.Discounts.FixedAppliedDiscounts.GetDiscountSumFor(i));
    }

    /// <summary>Bills the order: its items are printed on the bill and it waits for payment.</summary>
    public void Bill(IBaseOrderBuilder order, IUser user, object backgroundRunner, Brarovo.CashServer.LockInfo.ILockedObjectsToken token,
      object billCheque, object discount, object comment, bool print) {
      var entity = (Order)order;
      if (!token.LockedIds.Contains(entity.Id)) {
        throw new Brarovo.CashServer.Services.Exceptions.BillOperationException("The order is not locked");
      }
      foreach (var item in entity.Items.OfType<OrderItem>()) {
        item.IsPrinted = true;
      }
      entity.IsBilled = true;
      ServiceFactory.Instance.FrontEntities.Save(entity);
    }
  }
}

namespace Brarovo.CashServer.LockInfo {
  /// <summary>The locks of an operation, as the front's screens hold them.</summary>
  public interface ILockedObjectsToken : Brarovo.CashServer.Services.Data.LockInfo.ILockedObjectsToken { }
}

namespace Brarovo.CashServer.EntityBuilders.Orders {
  /// <summary>A new service order item, built by a screen.</summary>
  public sealed class ServiceOrderItemBuilder : OrderItem {
    public ServiceOrderItemBuilder(Guid id, IProduct product, bool isCompound, bool isAdditional, IReadOnlyList<IContainer> containers,
      object modifiers, IPaymentSystem paymentSystem, IServiceOrderItemData data) : base(id, product, paymentSystem, data) {
      Containers = containers;
    }

    public IReadOnlyList<IContainer> Containers { get; }
  }

  public interface IContainer {
    string Name { get; }
  }
}

namespace Brarovo.CashServer.Services.Exceptions {
  public sealed class BillOperationException : BrarovoException {
    public BillOperationException(string message) : base(message) { }
  }

  public sealed class ExternalPaymentTypeConfigurationException : BrarovoException {
    public ExternalPaymentTypeConfigurationException(string message) : base(message) { }

    public ExternalPaymentTypeConfigurationException(string message, string details) : base(message + " " + details) { Details = details; }

    public string Details { get; }
  }
}

namespace Brarovo.CashServer.Services.Data.Payment {
  public interface IExternalPaymentItemAdditionalData { }

  /// <summary>A plug-in's payment type: it creates the payment items of a non-cash payment type.</summary>
  public interface IExternalNonCashPaymentType {
    TransactionType TransactionType { get; }
    IPaymentItem CreatePaymentItem(Guid id, INonCashPaymentType basePaymentType);
    IPaymentItem CreatePaymentItem(Guid id, INonCashPaymentType basePaymentType, IExternalPaymentItemAdditionalData additionalData);
    IExternalPaymentItemAdditionalData GetAdditionalData(IPaymentItem paymentItem);
    bool CanProcessReturnWithoutOrder();
    void ProcessReturnWithoutOrder(INonCashPaymentType basePaymentType, decimal sum, ICashRegister cashRegister, IUser cashier, Action<string> changeProgressBarMessage);
    IPaymentItem CreatePaymentItemV5(IBaseOrder order, INonCashPaymentType basePaymentType, object additionalData);
    object GetAdditionalDataV5(IPaymentItem paymentItem);
  }

  public sealed class PlastekPaymentItemAdditionalData : IExternalPaymentItemAdditionalData {
    public string CardNumber { get; set; }
  }
}

namespace Brarovo.Front.Api.V5.UI {
  /// <summary>Where a payment is created from.</summary>
  public enum PaymentCreationPath { CashServer, Api }
}

namespace Brarovo.Front.Api.V5.PaymentTypes {
  public sealed class PlastekPaymentItemAdditionalData {
    public string PlastekCardNumber { get; set; }
  }
}
