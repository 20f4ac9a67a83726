// Stands in for the host (Brarovo cash server): order-item processors, extensions, helpers, plug-in loading, reports and settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.LockInfo;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data.PriceList;
using Brarovo.CashServer.Services.Data.ReportSettings.Interfaces;
using Brarovo.CashServer.Services.Data.Reports;
using Brarovo.CashServer.Services.Data.Settings;
using Brarovo.CashServer.Services.RmsEntityRazorWrappers;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Front.Api.PaymentTypes.Commands;
using Brarovo.Front.Model;

namespace Brarovo.CashServer.Services.Data.Orders {
  /// <summary>What the host calls on the processor registered for a service order item's data.</summary>
  public interface IServiceOrderItemProcessor {
    void ValidateOrder(IProduct dish, IBaseOrder order);
    ICheque Process(IServiceOrderItem orderItem, IBaseOrder order, Guid? sessionId);
    void Cancel(IServiceOrderItem orderItem, IBaseOrder order, Guid? sessionId);
  }

  /// <summary>
  /// Processes service order items that carry data of one type: the host creates the transaction, the processor
  /// performs it, and the host saves each completed transaction as a front entity.
  /// </summary>
  public abstract class ServiceOrderItemProcessor<TData, TTransaction> : IServiceOrderItemProcessor
    where TData : class, IServiceOrderItemData where TTransaction : Entity {
    private readonly Dictionary<Guid, TTransaction> transactions = new Dictionary<Guid, TTransaction>();

    public virtual void ValidateOrder(IProduct dish, IBaseOrder order) {
      if (dish == null) {
        throw new ValidationException("No product");
      }
    }

    protected abstract TTransaction CreateTransaction(IServiceOrderItem orderItem, TData data, IOrderPrices orderPrices, Guid? sessionId);

    protected abstract TTransaction CreateCancelTransaction(IServiceOrderItem orderItem, TData data, IOrderPrices orderPrices, Guid? sessionId);

    protected abstract ICheque PerformTransaction(IServiceOrderItem orderItem, TTransaction transaction, TData data, IBaseOrder order, IOrderPrices orderPrices);

    protected abstract void PerformCancelTransaction(TTransaction transaction, TData data, Guid orderId, TTransaction cancelTransaction);

    public ICheque Process(IServiceOrderItem orderItem, IBaseOrder order, Guid? sessionId) {
      var data = (TData)orderItem.Data;
      var prices = ServiceFactory.Instance.PriceList.CalculateOrGetFixedPriceInfos(order);
      var transaction = CreateTransaction(orderItem, data, prices, sessionId);
      var cheque = PerformTransaction(orderItem, transaction, data, order, prices);
      transactions[orderItem.Id] = transaction;
      ServiceFactory.Instance.FrontEntities.Save(transaction);
      return cheque;
    }

    public void Cancel(IServiceOrderItem orderItem, IBaseOrder order, Guid? sessionId) {
      var data = (TData)orderItem.Data;
      var prices = ServiceFactory.Instance.PriceList.CalculateOrGetFixedPriceInfos(order);
      var cancelTransaction = CreateCancelTransaction(orderItem, data, prices, sessionId);
      PerformCancelTransaction(transactions[orderItem.Id], data, order.Id, cancelTransaction);
      ServiceFactory.Instance.FrontEntities.Save(cancelTransaction);
    }
  }
}

namespace Brarovo.CashServer.Services.Extensions {
  public static class ServiceExtensions {
    public static void Save(this Entity entity) { ServiceFactory.Instance.FrontEntities.Save(entity); }

    /// <summary>
    /// In this stub the locked-objects token is ignored, and the order is saved straight into the
    /// front entities.
    /// </summary>
    public static void Save(this IBaseOrder order, ILockedObjectsToken token) { ServiceFactory.Instance.FrontEntities.Save((Entity)order); }

    public static bool Allowed(this IUser user, Permission permission) { return user.Permissions.Contains(permission); }

    public static bool IsPlastek(this IPaymentSystem paymentSystem) { return paymentSystem.Name == PaymentSystemNames.Plastek; }

    public static bool IsPlastek(this IPaymentType paymentType) {
      var nonCash = paymentType as INonCashPaymentType;
      return nonCash?.PaymentSystem != null && nonCash.PaymentSystem.IsPlastek();
    }

    /// <summary>The order's entries with the entries that they include.</summary>
    public static IEnumerable<IDishOrderEntry> WithIncludedChildren(this IEnumerable<IDishOrderEntry> entries) { return entries.ToList(); }

    public static CookingPlaceType GetCookingPlaceType(this IProduct product) { return new CookingPlaceType(product.Category ?? "Kitchen"); }
  }
}

namespace Brarovo.CashServer.Services.Helpers {
  public static class BonusHelper {
    /// <summary>The part of the order's sum paid in cash or by card.</summary>
    public static decimal GetCashAndCardPaymentPartSum(IBaseOrder order, IOrderCloseParameters closeParameters) {
      return order.GetPaymentItems()
        .Where(p => p.Status == PaymentItemStatus.Processed && (p.Type.TransactionType == TransactionType.CASH || p.Type.TransactionType == TransactionType.CARD))
        .Sum(p => p.Sum);
    }
  }
}

namespace Brarovo.CashServer.Util {
  public static class SalesUtil {
    /// <summary>The VAT included in a sum at the given percent.</summary>
    public static decimal GetVatSum(decimal sum, decimal vatPercent) { return Math.Round(sum * vatPercent / (100 + vatPercent), 2); }
  }
}

namespace Brarovo.CashServer.Services.Data.Dependencies {
  /// <summary>The entity types that the host serializes.</summary>
  public static class EntitiesRegistryBase {
    public static readonly List<Type> Types = new List<Type>();

    public static void AddTypeWithFullName<T>() { Types.Add(typeof(T)); }
  }
}

namespace Brarovo.Front.Api.PaymentTypes.Commands {
  public static class PaymentSystemNames {
    public const string Plastek = "Plastek";
  }
}

namespace Brarovo.CashServer.Plugins {
  /// <summary>Which parts of the host run in the process that loads a plug-in.</summary>
  public sealed class PluginEnvironment {
    public bool CashServerExists { get; set; }
    public bool MainControllerExists { get; set; }
  }

  /// <summary>The entry point of a cash server plug-in.</summary>
  public interface ICashServerPluginContext {
    void InitContext(PluginEnvironment pluginEnvironment);
    void AfterServerStarted();
    void AfterModelsCreated(IServiceProvider serviceProvider);
  }
}

namespace Brarovo.CashServer.Plugins.Extensions.Typed {
  public static class PluginEnvironmentHelper {
    public static bool IsCashServerExists(Brarovo.CashServer.Plugins.PluginEnvironment environment) { return environment.CashServerExists; }

    public static bool IsMainControllerExists(Brarovo.CashServer.Plugins.PluginEnvironment environment) { return environment.MainControllerExists; }
  }
}

namespace Brarovo.CashServer.Services.Data.Settings {
  /// <summary>Settings that a settings dialog fills in.</summary>
  public interface ISettings { }
}

namespace Brarovo.CashServer.Services.Data.ReportSettings.Interfaces {
  public interface IReportSettings : ISettings { }
}

namespace Brarovo.CashServer.Services.RmsEntityRazorWrappers {
  /// <summary>What report templates are rendered with.</summary>
  public sealed class WrapContext {
    public WrapContext(string culture) { Culture = culture; }

    public string Culture { get; }
  }
}

namespace Brarovo.CashServer.Services.Data.ReportSettings {
  /// <summary>Values that a report template reads.</summary>
  public sealed class ReportTemplateSettings : Dictionary<string, object> { }

  public class IntervalReportSettings : IReportSettings {
    public DateTime DateBegin { get; set; }
    public DateTime DateEnd { get; set; }

    public virtual ReportTemplateSettings ConvertToReportTemplateSettings(WrapContext context) {
      return new ReportTemplateSettings { { "DateBegin", DateBegin }, { "DateEnd", DateEnd } };
    }
  }
}

namespace Brarovo.CashServer.Services.Data.CardParsers {
  /// <summary>An employee's card: it identifies a user.</summary>
  public sealed class AuthCard : Brarovo.Framework.Common.CardProcessor.ICardInfo {
    public AuthCard(IUser user) { User = user; }

    public IUser User { get; }
  }
}

namespace Brarovo.CashServer.Services.Data.Reports {
  [Flags]
  public enum ReportRequirements { None = 0, RegistrationCode = 1 }
}

namespace Brarovo.CashServer.Reports {
  /// <summary>A report that the front shows on its reports screen and prints.</summary>
  public abstract class RegularReport : IReport {
    protected static ModelFactoryBase ModelFactory => ModelFactoryBase.Instance;

    public abstract string Id { get; }
    public abstract string Name { get; }
    public virtual string Category => string.Empty;
    public virtual ReportRequirements Requirements => ReportRequirements.None;
    public virtual bool IsExternalReport => false;
    public virtual bool IsReportVisible => true;
    public virtual bool IsIgnoredInSummary => false;
    public virtual bool HasSettingsDialog => false;
    public virtual bool IsOneTime => false;
    public virtual IReportSettings Settings { get; set; }

    public virtual bool ShowSettingsDialog(bool canCancelSettings = true) { return true; }

    public abstract void Calculate();

    public abstract XElement GetMarkup();

    public virtual bool PrintOnSessionClose(ICashRegister cashRegister) { return false; }

    /// <summary>Shows a settings dialog; keeps the settings it returns.</summary>
    protected bool ShowSettingsDialog<TSettings>(Func<TSettings, string, bool, TSettings> dialog, ref TSettings settings, string name, bool canCancelSettings)
      where TSettings : class {
      var result = dialog(settings, name, canCancelSettings);
      if (result == null) {
        return false;
      }
      settings = result;
      return true;
    }
  }
}
