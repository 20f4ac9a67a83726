// Stands in for the host (Brarovo cash server): its own entities and helpers that the plug-in uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.XmlSerialization.DeserializationContexts;

namespace Brarovo.CashServer.Data {
  public sealed class ValidationException : BrarovoException {
    public ValidationException(string message) : base(message) { }
  }

  public sealed class CafeSession : Entity, ICafeSession {
    public CafeSession(ICashRegister cashRegister, DateTime openDate) {
      CashRegister = cashRegister;
      OpenDate = openDate;
    }

    public ICashRegister CashRegister { get; }
    public DateTime OpenDate { get; }
    public CafeSessionCloseInfo CloseInfo { get; private set; }
    public bool IsClosed => CloseInfo != null;

    public void Close(DateTime closeDate) { CloseInfo = new CafeSessionCloseInfo(closeDate); }
  }

  public sealed class Account : Entity {
    public Account(string name) { Name = name; }

    public string Name { get; }
  }

  /// <summary>Properties of the corporation that the back office sets.</summary>
  public sealed class FrontCorporatedProperties {
    public static readonly FrontCorporatedProperties Instance = new FrontCorporatedProperties();

    public Account NdsAccount { get; set; }
  }

  public sealed class AccountingTransactionPart {
    public AccountingTransactionPart(Account account, object counteragent) {
      Account = account;
      Counteragent = counteragent;
    }

    public Account Account { get; }
    public object Counteragent { get; }
  }

  public sealed class AccountingTransaction : Entity {
    public AccountingTransaction(DateTime date, TransactionType type, AccountingTransactionPart debit, AccountingTransactionPart credit, decimal sum) {
      Date = date;
      Type = type;
      Debit = debit;
      Credit = credit;
      Sum = sum;
    }

    public DateTime Date { get; }
    public TransactionType Type { get; }
    public AccountingTransactionPart Debit { get; }
    public AccountingTransactionPart Credit { get; }
    public decimal Sum { get; }
    public Guid SessionId { get; set; }

    public AccountingTransactionData ConvertTo() {
      return new AccountingTransactionData {
        Id = Id, Date = Date, Type = Type, DebitAccount = Debit.Account?.Name, CreditAccount = Credit.Account?.Name, Sum = Sum, SessionId = SessionId
      };
    }
  }

  /// <summary>The payment of an order by a card, as the order keeps it.</summary>
  public sealed class CardOrderTransaction : IOrderPaymentTransaction {
    public CardOrderTransaction(decimal sum) { Sum = sum; }

    public decimal Sum { get; }
    public string CardNumber { get; set; }
    public string CardTypeName { get; set; }
  }

  /// <summary>A bonus given on an order, for the back office.</summary>
  public sealed class OrderBonusEvent {
    public OrderBonusEvent(DateTime? date, decimal bonusSum, string cardNumber, string bonusSystem) {
      Date = date;
      BonusSum = bonusSum;
      CardNumber = cardNumber;
      BonusSystem = bonusSystem;
    }

    public DateTime? Date { get; }
    public decimal BonusSum { get; }
    public string CardNumber { get; }
    public string BonusSystem { get; }
    public bool IsCancelled { get; private set; }

    public void Cancel() { IsCancelled = true; }

    public OrderBonusEventData ConvertTo(IBaseOrder order) {
      return new OrderBonusEventData {
        OrderId = order.Id, Date = Date, BonusSum = BonusSum, CardNumber = CardNumber, BonusSystem = BonusSystem, IsCancelled = IsCancelled
      };
    }
  }

  public static class CardTransactionTypeHelper {
    /// <summary>True for the types that move money on a card.</summary>
    public static bool IsFinanceTransaction(this CardTransactionType type) {
      switch (type) {
        case CardTransactionType.Add:
        case CardTransactionType.Remove:
        case CardTransactionType.InitializeBalance:
        case CardTransactionType.ReturnSalesDocument:
        case CardTransactionType.CancelOrder:
          return true;
        default:
          return false;
      }
    }

    public static string GetFriendlyName(this CardTransactionType type) {
      switch (type) {
        case CardTransactionType.Add: return "Activation";
        case CardTransactionType.Remove: return "Payment";
        case CardTransactionType.InitializeBalance: return "Replenishment";
        case CardTransactionType.UtilizationSum: return "Card lock";
        case CardTransactionType.ReturnSalesDocument: return "Return";
        case CardTransactionType.CancelOrder: return "Cancellation";
        case CardTransactionType.DisbursementCounterpartyAccount: return "Authorization";
        case CardTransactionType.MoneyTransferBetweenPersonalAccounts: return "Authorization void";
        case CardTransactionType.ConfirmAuthorization: return "Authorization confirmation";
        default: return type.ToString();
      }
    }
  }

  /// <summary>Clients of the back-office server's services.</summary>
  public static class ServiceClientFactory {
    public static readonly FrontUpdateService FrontUpdateService = new FrontUpdateService();
  }

  /// <summary>A call to a back-office service.</summary>
  public sealed class ServiceCall<T> {
    private readonly Func<T> call;

    public ServiceCall(Func<T> call) { this.call = call; }

    /// <summary>
    /// This stub makes no remote call and ignores the deserialization context: it runs the given
    /// function synchronously and returns what that function returns.
    /// </summary>
    public T CallSync(IDeserializationContext context = null) { return call(); }
  }

  /// <summary>
  /// Stands in for the back-office server's front update service. The front's synchronized entities reach the back
  /// office by replication; here the service reads the Plastek card transactions that the front saved, as their data
  /// contracts, and keeps which of them were verified.
  /// </summary>
  public sealed class FrontUpdateService {
    private readonly HashSet<Guid> verified = new HashSet<Guid>();

    public ServiceCall<ICollection<PlastekCardTransaction>> GetPlastekTransactionsForVerify(string terminalId) {
      return new ServiceCall<ICollection<PlastekCardTransaction>>(() => ReplicatedPlastekTransactions()
        .Where(t => t.TerminalId == terminalId)
        .Select(t => { t.Verified = verified.Contains(t.Id); return t; })
        .ToList());
    }

    public ServiceCall<bool> MarkCardTransactionsVerified(IEnumerable<Guid> transactionIds) {
      return new ServiceCall<bool>(() => { verified.UnionWith(transactionIds); return true; });
    }

    private static IEnumerable<PlastekCardTransaction> ReplicatedPlastekTransactions() {
      foreach (var entity in ServiceFactory.Instance.FrontEntities.GetAll<Brarovo.CashServer.Data.Entities.SynchronizedFrontEntity>()) {
        var convert = entity.GetType().GetMethod("ConvertTo", Type.EmptyTypes);
        if (convert != null && convert.ReturnType == typeof(PlastekCardTransaction)) {
          yield return (PlastekCardTransaction)convert.Invoke(entity, null);
        }
      }
    }
  }
}

namespace Brarovo.CashServer.Data.FrontEvents {
  /// <summary>Writes events into the front's event journal.</summary>
  public static class FrontEventsHelper {
    public static void FireCancelLastPlastekOperation(string message, bool success) {
      ServiceFactory.Instance.FrontEvents.Add((success ? "Plastek operation cancelled: " : "Plastek operation not cancelled: ") + message);
    }
  }
}

namespace Brarovo.Framework.Common.XmlSerialization.DeserializationContexts {
  public interface IDeserializationContext { }

  /// <summary>Resolves the entities that deserialized data refers to.</summary>
  public sealed class DeserializationContext : IDeserializationContext {
    public DeserializationContext() { }

    /// <summary>
    /// In this stub only the entity registry is kept; the createMissing and track arguments are
    /// ignored.
    /// </summary>
    public DeserializationContext(EntityRegistry entities, bool createMissing, bool track) { Entities = entities; }

    public EntityRegistry Entities { get; }
  }
}

namespace Brarovo.Data {
  public sealed class AccountingTransactionData {
    public Guid Id { get; set; }
    public DateTime Date { get; set; }
    public TransactionType Type { get; set; }
    public string DebitAccount { get; set; }
    public string CreditAccount { get; set; }
    public decimal Sum { get; set; }
    public Guid SessionId { get; set; }
  }

  public sealed class OrderBonusEventData {
    public Guid OrderId { get; set; }
    public DateTime? Date { get; set; }
    public decimal BonusSum { get; set; }
    public string CardNumber { get; set; }
    public string BonusSystem { get; set; }
    public bool IsCancelled { get; set; }
  }
}
