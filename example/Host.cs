/*
 * Sets up a host environment for the Plastek plug-in and drives it from text commands. Create
 * fills the shared ServiceFactory and agent with back-office data: devices, the logged-in cashier,
 * the card device and its mapping, the payment system and its payment type, then builds the
 * CashPage. LoadPlugin must come next, since it loads and starts the plug-in against that data.
 * After that, Registrations lists what the plug-in added and Run performs one command per call.
 * Order and ClosedOrder carry the current and the last closed order between Run calls, and Dispose
 * releases the plug-in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Brarovo.CashServer.Agent;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.Data.Entities.CashServerEntities;
using Brarovo.CashServer.Plugins;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Dependencies;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data.Payment;
using Brarovo.Common.Plastek;
using Brarovo.Data;
using Brarovo.Framework.Common.CardProcessor;
using Brarovo.Front.Controllers;
using Brarovo.Front.Controllers.Core;
using Brarovo.Front.Main;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Example {
  /// <summary>
  /// The host's part: the stand-in host with its back-office data, the plug-in loaded as the host loads it, and the
  /// host's actions, one a line.
  /// </summary>
  public sealed class Host : IDisposable {
    /// <summary>
    /// LoadPlugin combines this name with the application base directory, so the assembly has to
    /// sit beside the running executable.
    /// </summary>
    private const string PluginFile = "Brarovo.CashServer.PaymentSystem.Plastek.dll";

    private static ServiceFactory Services => ServiceFactory.Instance;

    public PointOfSale PointOfSale { get; } = new PointOfSale("Point of sale 1");
    public CashRegister CashRegister { get; } = new CashRegister("Cash register 1");
    public User Cashier { get; } = new User("Anna", "1111", Permission.PAYMENT_SYSTEM_ADMINISTRATION, Permission.CAN_DEPOSIT_PAYMENT_BY_CARD_NUMBER);
    public CardProcessingDevice Device { get; } = new CardProcessingDevice(Guid.NewGuid(), "Plastek terminal");
    public PlastekTerminalSettings TerminalSettings { get; } = new PlastekTerminalSettings { TerminalId = "T-0001", Standalone = true };
    public PlastekMapping Mapping { get; } = new PlastekMapping { BonusEnabled = true };
    public Brarovo.CashServer.Services.Data.PaymentSystem PaymentSystem { get; } = new Brarovo.CashServer.Services.Data.PaymentSystem(Brarovo.Front.Api.PaymentTypes.Commands.PaymentSystemNames.Plastek) { Nds = 20 };
    public NonCashPaymentType PlastekType { get; private set; }
    public CashPaymentType Cash { get; } = new CashPaymentType("Cash");
    public Product Goods { get; } = new Product("Goods", 0);
    public CashPage CashPage { get; private set; }
    public ICashServerPluginContext Plugin { get; private set; }
    /// <summary>
    /// Run sets this on "order" and sets it back to null only when "close" succeeds, so "pay",
    /// "confirm" and "cancel" act on the order most recently started.
    /// </summary>
    public Order Order { get; private set; }
    /// <summary>
    /// Set on a successful "close" and used by "storno", so a storno reverses the last order that
    /// was closed.
    /// </summary>
    public Order ClosedOrder { get; private set; }

    /// <summary>The stand-in host with the back office's data, as the back office would set it.</summary>
    public static Host Create() {
      var host = new Host();
      // The local terminal, the default point of sale and the cash register are registered before
      // the cashier is saved and logged in.
      var devices = Services.LocalDevices;
      devices.LocalTerminal = new Terminal("Front 1");
      devices.DefaultPointOfSale = host.PointOfSale;
      devices.AddCashRegister(host.CashRegister);
      Services.ServerEntities.Save(host.Cashier);
      Services.Users.LogIn(host.Cashier);

      // The connection settings are added to the agent under the same Id as the device entity
      // saved just below, which links the two.
      AgentWrapper.Instance.AddDevice(host.Device.Id, new PlastekSettings {
        Uri = "http://localhost/plastek", MerchantId = "M-01", LocationId = "Cafe 1", Login = "front1", Password = "secret"
      });
      Services.ServerEntities.Save(host.Device);
      // Both mapping tables are keyed by the same point of sale, so the device and its terminal
      // settings are found together.
      host.Mapping.PointToDevice[host.PointOfSale] = host.Device;
      host.Mapping.PointToSettings[host.PointOfSale] = host.TerminalSettings;
      Services.ServerEntities.Save(host.Mapping);

      host.PaymentSystem.ReplenishProduct = new Product("Plastek replenishment", 100);
      host.PaymentSystem.ActivationProducts.Add(new Product("Plastek card", 500));
      Services.ServerEntities.Save(host.PaymentSystem);
      // The payment type wraps the payment system that was just saved, so the system is stored
      // before the type that refers to it.
      host.PlastekType = new NonCashPaymentType("Plastek card", host.PaymentSystem);
      Services.ServerEntities.Save(host.PlastekType);

      var setup = Services.Config.CafeSetup.Instance;
      setup.BillHeader = "Brarovo cafe";
      setup.BusinessDateSettings.DayStartTime = TimeSpan.FromHours(6);
      setup.SalesNdsAccount = new Account("Sales VAT");
      FrontCorporatedProperties.Instance.NdsAccount = new Account("VAT");
      // The CashPage is built last, after the register, the cashier and the setup values are in
      // place.
      host.CashPage = new CashPage(host.CashRegister, host.Cashier);
      return host;
    }

    /// <summary>Loads the plug-in from its file as the host does and starts it.</summary>
    public void LoadPlugin() {
      var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PluginFile));
      Type[] types;
      try {
        // GetTypes throws ReflectionTypeLoadException when some types fail to load; its Types
        // array holds null in their places, and those entries are filtered out below.
        types = assembly.GetTypes();
      } catch (ReflectionTypeLoadException e) {
        // Types that need WPF do not load here.
        types = e.Types.Where(t => t != null).ToArray();
      }
      // Single throws InvalidOperationException if no loaded type, or more than one, is a concrete
      // plug-in context.
      var contextType = types.Single(IsPluginContext);
      Plugin = (ICashServerPluginContext)Activator.CreateInstance(contextType);
      // The lifecycle calls run in this order: initialize the context, then report that the server
      // started, then that the models were created.
      Plugin.InitContext(new PluginEnvironment { CashServerExists = true, MainControllerExists = true });
      Plugin.AfterServerStarted();
      Plugin.AfterModelsCreated(null);
    }

    private static bool IsPluginContext(Type type) {
      try {
        // Resolving a type's base types can throw TypeLoadException, which is treated as not a
        // plug-in context.
        return !type.IsAbstract && typeof(ICashServerPluginContext).IsAssignableFrom(type);
      } catch (TypeLoadException) {
        // Types that need WPF do not load here.
        return false;
      }
    }

    /// <summary>One line per thing that the plug-in registered.</summary>
    public IEnumerable<string> Registrations() {
      // This is a lazy iterator, so nothing is read until it is enumerated; Program enumerates it
      // after LoadPlugin, which is when the plug-in's registrations exist.
      foreach (var type in EntitiesRegistryBase.Types) {
        yield return "entity type: " + type.FullName;
      }
      // If no external payment type is registered for the name, the null-conditional leaves the
      // part after the colon empty.
      yield return "payment type for " + PaymentSystem.Name + ": " + NonCashPaymentType.GetExternalPaymentType(PaymentSystem.Name)?.GetType().Name;
      foreach (var action in Services.PaymentActions.Actions) {
        yield return "payment action: " + action.GetType().Name;
      }
      foreach (var dataType in Services.PaymentActions.ProcessedDataTypes) {
        // A throwaway instance of each data type, built even through a non-public constructor, is
        // used only to look up its processor.
        yield return "order item processor for " + dataType.Name + ": " + Services.PaymentActions.GetProcessor((IServiceOrderItemData)Activator.CreateInstance(dataType, true)).GetType().Name;
      }
      foreach (var parser in Services.CardParsers.Parsers) {
        yield return "card parser: " + parser.GetType().Name + " (" + parser.CardType + ")";
      }
      foreach (var id in Services.Reports.Ids) {
        yield return "report: " + id + " (" + Services.Reports.Get(id).Name + ")";
      }
      foreach (var screen in Controller.ViewManager.PluginScreens) {
        yield return "screen: " + screen.Key + " (" + screen.Value.Name + ")";
      }
    }

    /// <summary>Does one host action; false for quit.</summary>
    public bool Run(string line) {
      // Empty entries are removed, so "  order   10 " gives ["order", "10"], and a blank line
      // gives none and is skipped.
      var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0) {
        return true;
      }
      Console.WriteLine("> " + line.Trim());
      // The key is the first word, except that "shift" takes its second word too: "shift open"
      // matches its case, but a bare "shift" falls to unknown action.
      switch (words[0] + (words.Length > 1 && words[0] == "shift" ? " " + words[1] : string.Empty)) {
        case "shift open":
          Services.CafeSessions.Open(CashRegister, DateTime.Now);
          Console.WriteLine("[host] cash shift open");
          break;
        case "shift close":
          Console.WriteLine("[host] closing the cash shift");
          Services.CafeSessions.Close(CashRegister, DateTime.Now);
          break;
        case "card":
          // A missing argument makes the words index throw; Program catches this and prints it as
          // an error.
          PlastekProcessing.Instance.IssueCard(words[1], Sum(words[2]));
          Console.WriteLine("[host] Plastek issued card {0} with balance {1}", words[1], words[2]);
          break;
        case "swipe":
          Swipe(words[1]);
          break;
        case "order":
          Order = CashPage.StartOrder(Goods, Sum(words[1]));
          Console.WriteLine("[host] new order of {0}", words[1]);
          break;
        case "pay":
          // The amount is optional; without a third word, null is passed instead of a sum.
          CashPage.Pay(Order, PlastekType, new PlastekPaymentItemAdditionalData { CardNumber = words[1] }, words.Length > 2 ? Sum(words[2]) : (decimal?)null);
          break;
        case "confirm":
          CashPage.Confirm(Order);
          break;
        case "cancel":
          CashPage.CancelPayments(Order);
          break;
        case "close":
          if (CashPage.Close(Order, Cash)) {
            ClosedOrder = Order;
            Order = null;
          }
          break;
        case "storno":
          CashPage.Storno(ClosedOrder);
          break;
        case "report":
          var report = Services.Reports.Get(words[1]);
          // The short-circuit means a report id that is not found is never run.
          if (report == null || !Services.Reports.Run(report)) {
            Console.WriteLine("[host] the report did not run");
          }
          break;
        case "quit":
          // Returning false makes the read loop in Program stop.
          return false;
        default:
          Console.WriteLine("[host] unknown action");
          break;
      }
      return true;
    }

    private static void Swipe(string track2) {
      // A null result means no card parser recognized the track.
      var card = CardProcessor.Instance.Swipe(new MagnetTrackData { Track2 = track2 });
      if (card == null) {
        Console.WriteLine("[host] no card parser knew the track");
        return;
      }
      // Every public property of the card is listed by reflection as its name followed by its
      // value.
      var properties = card.GetType().GetProperties().Select(p => p.Name + " " + p.GetValue(card, null));
      Console.WriteLine("[host] card read: {0}: {1}", card.GetType().Name, string.Join(", ", properties));
    }

    /// <summary>
    /// With the invariant culture, "12.50" reads as twelve and a half in any locale.
    /// </summary>
    private static decimal Sum(string text) { return decimal.Parse(text, CultureInfo.InvariantCulture); }

    /// <summary>
    /// The plug-in is disposed only if its context implements IDisposable.
    /// </summary>
    public void Dispose() { (Plugin as IDisposable)?.Dispose(); }
  }
}
