// Stands in for the host (Brarovo cash server): the service factory and its services.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data.PriceList;
using Brarovo.CashServer.Services.EntityBuilders.Orders;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.CardProcessor;

namespace Brarovo.CashServer.Services {
  /// <summary>One host: the in-memory registries and services of the cash server.</summary>
  public sealed class ServiceFactory {
    public static readonly ServiceFactory Instance = new ServiceFactory();

    private ServiceFactory() { }

    public EntityRegistry FrontEntities { get; } = new EntityRegistry();
    public EntityRegistry ServerEntities { get; } = new EntityRegistry();
    public EntityRegistry EntitiesManager => FrontEntities;
    public LocalDevicesService LocalDevices { get; } = new LocalDevicesService();
    public UsersService Users { get; } = new UsersService();
    public CafeSessionsService CafeSessions { get; } = new CafeSessionsService();
    public PaymentActionsService PaymentActions { get; } = new PaymentActionsService();
    public CardParsersService CardParsers { get; } = new CardParsersService();
    public ReportsService Reports { get; } = new ReportsService();
    public MessagesService Messages { get; } = new MessagesService();
    public FrontEventsService FrontEvents { get; } = new FrontEventsService();
    public OrdersService Orders { get; } = new OrdersService();
    public PriceListService PriceList { get; } = new PriceListService();
    public ConfigService Config { get; } = new ConfigService();
    public CashServerService CashServer { get; } = new CashServerService();
  }

  public sealed class CafeSetup {
    public string BillHeader { get; set; } = string.Empty;
    public BusinessDateSettings BusinessDateSettings { get; } = new BusinessDateSettings();
    public Account SalesNdsAccount { get; set; }
  }

  public sealed class BusinessDateSettings {
    /// <summary>The time of day at which a business day starts.</summary>
    public TimeSpan DayStartTime { get; set; }
  }

  public sealed class ConfigService {
    public CafeSetupHolder CafeSetup { get; } = new CafeSetupHolder();
  }

  public sealed class CafeSetupHolder {
    public CafeSetup Instance { get; } = new CafeSetup();
  }

  /// <summary>The queue of data that the front sends to the back office.</summary>
  public sealed class UpdateTasksQueueManager {
    public List<object> Queue { get; } = new List<object>();

    public void AddEntityToUpdateQueue(object data) { Queue.Add(data); }
  }

  public sealed class CashServerService {
    public UpdateTasksQueueManager UpdateTasksQueueManager { get; } = new UpdateTasksQueueManager();
  }

  /// <summary>Messages shown to the cashier in the front's message area.</summary>
  public sealed class MessagesService {
    public List<string> Errors { get; } = new List<string>();

    public void AddErrorMessage(string message, string title) {
      Errors.Add(message);
      Console.WriteLine("[{0}] {1}", title, message);
    }
  }

  /// <summary>The front's event journal.</summary>
  public sealed class FrontEventsService {
    public List<string> Journal { get; } = new List<string>();

    public void Add(string text) { Journal.Add(text); }

    public void FireOrderBonusByCardNumber(decimal sum, string cardNumber, IBaseOrder order) {
      Add(string.Format("Bonus by card number {0} for the sum {1} on order {2}", cardNumber, sum, order.Id));
    }
  }

  /// <summary>Payment actions, bonus items and the processors of service order items.</summary>
  public sealed class PaymentActionsService {
    private readonly Dictionary<Type, IServiceOrderItemProcessor> processors = new Dictionary<Type, IServiceOrderItemProcessor>();

    public List<BasePaymentAction> Actions { get; } = new List<BasePaymentAction>();
    public IEnumerable<Type> ProcessedDataTypes => processors.Keys;

    public void RegisterPaymentAction(BasePaymentAction action) { Actions.Add(action); }

    public void RegisterServiceOrderItemProcessor<TData, TProcessor>() where TData : IServiceOrderItemData where TProcessor : IServiceOrderItemProcessor, new() {
      processors[typeof(TData)] = new TProcessor();
    }

    public IServiceOrderItemProcessor GetProcessor(IServiceOrderItemData data) {
      IServiceOrderItemProcessor processor;
      return data != null && processors.TryGetValue(data.GetType(), out processor) ? processor : null;
    }
  }

  /// <summary>A payment action: while an order is edited it may add bonus items to it.</summary>
  public abstract class BasePaymentAction {
    public event EventHandler<EventArgs<BaseBonusItem>> BonusItemAdded;

    public abstract void SubscribeToCardSlide(IBaseOrderBuilder orderBuilder);

    public abstract void UnSubscribeToCardSlide();

    protected void OnBonusItemAdded(object sender, EventArgs<BaseBonusItem> e) { BonusItemAdded?.Invoke(sender, e); }
  }

  /// <summary>A bonus that an order gets when it closes.</summary>
  public abstract class BaseBonusItem {
    public abstract string Name { get; }

    public abstract bool Validate(decimal sum);

    public abstract void Process(IBaseOrder order, IOrderCloseParameters closeParameters);

    public abstract void Cancel(IBaseOrder order);
  }

  public sealed class CardParsersService {
    private readonly List<AsyncCardParser> parsers = new List<AsyncCardParser>();

    public IEnumerable<AsyncCardParser> Parsers => parsers;

    public void AddParser(AsyncCardParser parser, bool isDefault) {
      if (isDefault) {
        parsers.Insert(0, parser);
      } else {
        parsers.Add(parser);
      }
    }

    /// <summary>The card that the first parser that knows the track reads, with the parser's card type.</summary>
    public Pair<string, ICardInfo> Parse(MagnetTrackData track) {
      foreach (var parser in parsers) {
        var card = parser.Parse(track);
        if (card != null) {
          return new Pair<string, ICardInfo>(parser.CardType, card);
        }
      }
      return null;
    }
  }

  /// <summary>Reports: mandatory ones and ones made by a factory, found by id.</summary>
  public sealed class ReportsService {
    private readonly Dictionary<string, Func<IReport>> factories = new Dictionary<string, Func<IReport>>();
    private readonly List<IReport> mandatory = new List<IReport>();

    public IEnumerable<string> Ids => mandatory.Select(r => r.Id).Concat(factories.Keys);

    public void AddMandatoryReport(IReport report) { mandatory.Add(report); }

    public void Add(IReport report, Func<IReport> factory) { factories[report.Id] = factory; }

    public IReport Get(string id) {
      Func<IReport> factory;
      return mandatory.FirstOrDefault(r => r.Id == id) ?? (factories.TryGetValue(id, out factory) ? factory() : null);
    }

    /// <summary>Runs a report as the reports screen does and prints it; false when it does not run.</summary>
    public bool Run(IReport report) {
      if (report.HasSettingsDialog && !report.ShowSettingsDialog()) {
        return false;
      }
      report.Calculate();
      Brarovo.CashServer.Agent.Print.PrintManager.Print(report.GetMarkup());
      return true;
    }

    public void PrintSessionCloseReports(ICashRegister cashRegister) {
      foreach (var id in Ids.ToList()) {
        var report = Get(id);
        if (report.PrintOnSessionClose(cashRegister)) {
          Run(report);
        }
      }
    }
  }
}
