/*
 * Hooks the Plastek payment system into the cash server's plugin lifecycle. InitContext runs first
 * and registers the persisted entity types and the external payment type, plus payment actions,
 * order-item processors and a card parser when a cash server is present. AfterServerStarted adds
 * reports, marks entities loaded, subscribes to cafe-session and mapping changes and records
 * whether any cafe session is open. AfterModelsCreated adds the settings screen, and Dispose
 * removes both listeners. Cafe-session changes drive the opening and closing of the Plastek
 * session.
 */
using System;
using System.Linq;
using log4net;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.PaymentSystem.Plastek.Reports;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.CashServer.PaymentSystem.Plastek.View;
using Brarovo.CashServer.Plastek;
using Brarovo.CashServer.Plugins;
using Brarovo.CashServer.Plugins.Extensions.Typed;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data.ContainerBinding;
using Brarovo.CashServer.Services.Data.Dependencies;
using Brarovo.CashServer.Services.Data.Payment;
using Brarovo.CashServer.Services.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Front.Api.PaymentTypes.Commands;
using Brarovo.CashServer.PaymentSystem.Plastek.Bonus;
using Brarovo.Front.Localization.Resources;
using Brarovo.Front.Controllers;
using Brarovo.Front.Controllers.Core;
using System.Windows.Controls;

namespace Brarovo.CashServer.PaymentSystem.Plastek {
  public sealed class PlastekPluginContext : ICashServerPluginContext, IDisposable {
    /// <summary>
    /// Digit count of a Plastek card number; PlastekCardViewState sizes the numeric input with it.
    /// </summary>
    public const int PlastekCardNumberLength = 12;

    private static ILog Log { get { return LogFactory.Instance.GetLogger(typeof(PlastekPluginContext)); } }

    /// <summary>
    /// Set to true in AfterServerStarted once the reports are registered, and never reset here.
    /// </summary>
    public static bool EntitiesLoaded { get; private set; }

    /// <summary>
    /// Last seen answer to whether any cafe session is open. It is null until AfterServerStarted
    /// sets it, and while it is null any event counts as a change.
    /// </summary>
    private bool? anyCafeSessionOpened;
    /// <summary>
    /// Kept from InitContext so AfterModelsCreated can check for the main controller.
    /// </summary>
    private PluginEnvironment environment;

    public void InitContext(PluginEnvironment pluginEnvironment) {
      environment = pluginEnvironment;
      
      Log.Debug("Begin plugin initialization...");
      var serviceFactory = ServiceFactory.Instance;
      
      Log.Debug("Registering types");
      EntitiesRegistryBase.AddTypeWithFullName<PlastekPaymentItem>();
      EntitiesRegistryBase.AddTypeWithFullName<PlastekVoidTransactionCheque>();
      EntitiesRegistryBase.AddTypeWithFullName<PlastekActivateCardCheque>();
      EntitiesRegistryBase.AddTypeWithFullName<PlastekActivationData>();
      EntitiesRegistryBase.AddTypeWithFullName<PlastekPayInCheque>();
      EntitiesRegistryBase.AddTypeWithFullName<PlastekPayOutCheque>();
      EntitiesRegistryBase.AddTypeWithFullName<PlastekReportSettings>();
      EntitiesRegistryBase.AddTypeWithFullName<PlastekAbortTransactionCheque>();
      EntitiesRegistryBase.AddTypeWithFullName<PlastekSession>();
      EntitiesRegistryBase.AddTypeWithFullName<PlastekBonusCard>();

      Log.Debug("Register custom payment item resolver");
      NonCashPaymentType.RegisterExternalPaymentType(PaymentSystemNames.Plastek,
                                                     new PlastekPaymentType());

      // Payment actions, processors and the card parser are registered only when a cash server
      // exists; the entity and payment-type registration above runs in every environment.
      if (PluginEnvironmentHelper.IsCashServerExists(pluginEnvironment)) {

        Log.Debug("Add Plastek main page");
        serviceFactory.PaymentActions.RegisterPaymentAction(new PlastekBonusAction());
        serviceFactory.PaymentActions.RegisterServiceOrderItemProcessor<PlastekActivationData, PlastekActivationProcessor>();
        serviceFactory.PaymentActions.RegisterServiceOrderItemProcessor<PlastekReplenishmentData, PlastekReplenishmentProcessor>();
        
        Log.Debug("Add card parser");
        ServiceFactory.Instance.CardParsers.AddParser(new PlastekCardParser(), false);
      }

      Log.Debug("End plugin initialization.");
    }

    /// <summary>
    /// Acts only when the open/closed state changes, not on every cafe-session edit. Example: the
    /// last open cafe session closes, so openSessionExists is false while the stored value is true,
    /// and the session manager is asked to close the Plastek session. The new value is stored
    /// before the installed check, so a change seen while Plastek is not installed is not passed on
    /// later.
    /// </summary>
    private void CafeSessionChanged(EntityChangedEventArgs<CafeSession> e) {
      bool openSessionExists = !ServiceFactory.Instance.CafeSessions.IsAllCafeSessionsClosed;
      if (anyCafeSessionOpened != openSessionExists) {
        anyCafeSessionOpened = openSessionExists;
        if (!PlastekConfigurationManager.Instance.IsPlastekInstalled) {
          return;
        }
        PlastekSessionManager.Instance.UpdateSessionStatus(anyCafeSessionOpened.Value);
      }
    }
    
    private static void PlastekMappingChanged(EntityChangedEventArgs<PlastekMapping> e) {
      // The null-conditional call skips the update when the configuration manager has no instance.
      PlastekConfigurationManager.Instance?.UpdateDriverAndSettings();
    }

    public void AfterServerStarted() {

      Log.Debug("Register plastek reports");
      ServiceFactory.Instance.Reports.AddMandatoryReport(PlastekReports.CardReport);
      ServiceFactory.Instance.Reports.Add(PlastekReports.OperationsReport, () => new PlastekOperationsReport(false));
      ServiceFactory.Instance.Reports.AddMandatoryReport(PlastekReports.OperationsSessionReport);
      ServiceFactory.Instance.Reports.Add(PlastekReports.SummaryReport, () => new PlastekSummaryReport(false));
      ServiceFactory.Instance.Reports.AddMandatoryReport(PlastekReports.SummarySessionReport);
      ServiceFactory.Instance.Reports.Add(PlastekReports.VerifyReport, () => new PlastekVerifyReport());
      
      EntitiesLoaded = true;

      // Dispose removes these same two handlers.
      ServiceFactory.Instance.FrontEntities.AddListener<CafeSession>(CafeSessionChanged);
      ServiceFactory.Instance.ServerEntities.AddListener<PlastekMapping>(PlastekMappingChanged);
      
      // Records the current state so the next listener event is compared against a real value
      // rather than null.
      anyCafeSessionOpened =
        ServiceFactory.Instance.FrontEntities.GetAll<CafeSession>().Any(s => !s.IsClosed);
    }

    public void AfterModelsCreated(IServiceProvider serviceProvider) {
      // The cast requires the controller's view manager to be the front main MVC ViewManager and
      // throws otherwise.
      if (PluginEnvironmentHelper.IsMainControllerExists(environment)) {
        ((Brarovo.Front.Main.MVC.ViewManager)Controller.ViewManager).RegisterPluginScreen<PlastekConfigPageState>(PlastekLocalResources.Plastek);
      }
    }

    public void Dispose() {
      ServiceFactory.Instance.ServerEntities.RemoveListener<PlastekMapping>(PlastekMappingChanged);
      ServiceFactory.Instance.FrontEntities.RemoveListener<CafeSession>(CafeSessionChanged);
    }
  }
}
