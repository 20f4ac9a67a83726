// Stands in for the host (Brarovo Front): MVC screens and popups, settings steps and their models, message boxes,
// the card reader, value inputs and localized texts. There is no WPF here: views are kept as objects and never shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Brarovo.CashServer.Reports;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data.ReportSettings;
using Brarovo.CashServer.Services.Data.Settings;
using Brarovo.Data;
using Brarovo.Framework;
using Brarovo.Framework.Common.CardProcessor;
using Brarovo.Front.Common.MessageBox;
using Brarovo.Front.Common.MVCFramework;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.Settings;
using Brarovo.Front.Common.MVCFramework.Validation;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.ValueInput;
using Brarovo.Front.Controllers;
using Brarovo.Front.Controllers.Core;
using Brarovo.Front.Controllers.Core.Interfaces;
using Brarovo.Front.Controllers.Interfaces.Settings;
using Brarovo.Front.Controllers.Settings;
using Brarovo.Front.Main.MVC;
using Brarovo.Front.Main.MVC.States;
using Brarovo.Front.Main.Settings;
using Brarovo.Front.Model;
using Brarovo.Front.Model.Settings;

namespace Brarovo.Front.Common.MVCFramework {
  /// <summary>A screen's view (WPF): plug-in views derive from it.</summary>
  public class View : System.Windows.Controls.UserControl { }

  public interface IScreenState {
    void Enter();
  }

  /// <summary>What an object disposes with itself.</summary>
  public sealed class Disposables : IDisposable {
    private readonly List<IDisposable> items = new List<IDisposable>();

    public T Add<T>(T disposable) where T : IDisposable {
      items.Add(disposable);
      return disposable;
    }

    public void Dispose() {
      items.ForEach(d => d.Dispose());
      items.Clear();
    }
  }
}

namespace Brarovo.Front.Common.MessageBox {
  public enum DialogResult { Ok, Cancel }

  /// <summary>Message boxes: they print their text; a question's answer comes from the host's answer source.</summary>
  public sealed class MessageBoxService {
    /// <summary>Answers the questions that the cashier is asked.</summary>
    public Func<string, bool> Answer { get; set; } = text => false;

    public void ShowOk(string text, string title, bool isError = false) { Console.WriteLine("[{0}] {1}", title, text); }

    public void ShowError(string text) { Console.WriteLine("[Error] {0}", text); }

    public void ShowWarning(string text) { Console.WriteLine("[Warning] {0}", text); }

    public bool ShowYesNo(string text, string caption) { return Ask(text, caption); }

    public bool ShowOkCancel(string text, string caption) { return Ask(text, caption); }

    private bool Ask(string text, string caption) {
      Console.WriteLine("[{0}] {1}", caption, text);
      var answer = Answer(text);
      Console.WriteLine("  -> {0}", answer ? "yes" : "no");
      return answer;
    }
  }
}

namespace Brarovo.Front.Controllers.Core.Interfaces {
  public interface IPopup {
    object Result { get; }
    bool IsClosed { get; }
    void Close(object result);
  }

  public interface IInputObservable {
    IDisposable SubscribeToCardRolled(EventHandler<CardRolledEventArgs> handler, string cardType);
  }
}

namespace Brarovo.Front.Controllers.Core {
  /// <summary>The base of the front's controllers: the view manager, the services and the message box.</summary>
  public abstract class Controller : IDisposable {
    private readonly Disposables disposables = new Disposables();

    public static ViewManager ViewManager { get; } = new ViewManager();
    public static ServiceFactory Services => ServiceFactory.Instance;
    public static MessageBoxService MessageBox => ViewManager.MessageBox;

    protected T AddDisposable<T>(T disposable) where T : IDisposable { return disposables.Add(disposable); }

    public virtual void Dispose() {
      disposables.Dispose();
    }
  }

  public abstract class PopupController : Controller {
    private readonly IPopup popup;

    protected PopupController(IPopup popup) { this.popup = popup; }

    protected void ClosePopup(DialogResult result) { popup.Close(result); }
  }

  public sealed class Popup : IPopup {
    public object Result { get; private set; }
    public bool IsClosed { get; private set; }

    public void Close(object result) {
      Result = result;
      IsClosed = true;
    }
  }
}

namespace Brarovo.Front.Controllers {
  /// <summary>The card reader: parsers read a swiped track and the handlers of the card's type get the card.</summary>
  public sealed class CardProcessor : IInputObservable {
    public static readonly CardProcessor Instance = new CardProcessor();

    private readonly List<KeyValuePair<string, EventHandler<CardRolledEventArgs>>> handlers = new List<KeyValuePair<string, EventHandler<CardRolledEventArgs>>>();

    public void AddCardRolledHandler(EventHandler<CardRolledEventArgs> handler, string cardType) {
      handlers.Add(new KeyValuePair<string, EventHandler<CardRolledEventArgs>>(cardType, handler));
    }

    public void RemoveCardRolledHandler(EventHandler<CardRolledEventArgs> handler) { handlers.RemoveAll(h => h.Value == handler); }

    public IDisposable SubscribeToCardRolled(EventHandler<CardRolledEventArgs> handler, string cardType) {
      AddCardRolledHandler(handler, cardType);
      return new Unsubscriber(() => RemoveCardRolledHandler(handler));
    }

    /// <summary>Reads a swiped track; returns the card that a parser found, or null.</summary>
    public ICardInfo Swipe(MagnetTrackData track) {
      var parsed = ServiceFactory.Instance.CardParsers.Parse(track);
      if (parsed == null) {
        return null;
      }
      RollCard(parsed.Second, parsed.First);
      return parsed.Second;
    }

    public void RollCard(ICardInfo card, string cardType) {
      foreach (var handler in handlers.Where(h => h.Key == cardType).Select(h => h.Value).ToList()) {
        handler(this, new CardRolledEventArgs(card));
      }
    }

    private sealed class Unsubscriber : IDisposable {
      private readonly Action action;

      public Unsubscriber(Action action) { this.action = action; }

      public void Dispose() { action(); }
    }
  }
}

namespace Brarovo.Front.Controllers.Extensions {
  public static class MessageBoxExtensions {
    /// <summary>Asks for a user with the permission: the active user when allowed.</summary>
    public static IUser ShowCheckPermission(this MessageBoxService messageBox, Permission permission) {
      var session = ServiceFactory.Instance.Users.ActiveSession;
      return session != null && session.User.Permissions.Contains(permission) ? session.User : null;
    }
  }
}

namespace Brarovo.Front.Controllers.Interfaces.Settings {
  public interface IStepController {
    void OnEnterStep();
    void OnLeaveStep();
  }

  public interface IAuthCardStepController : IStepController { }
}

namespace Brarovo.Front.Controllers.Settings {
  public class StepController<TModel> : IStepController where TModel : ISettingsStepModelBase {
    public StepController(TModel model) { Model = model; }

    protected TModel Model { get; }

    public virtual void OnEnterStep() { }

    public virtual void OnLeaveStep() { }
  }
}

namespace Brarovo.Front.Common.MVCFramework.ModelInterfaces.Settings {
  public interface ISettingsStepModelBase {
    string Title { get; }
    string Hint { get; }
    bool IsValid { get; }
    void Load(ISettings settings);
    void Save(ISettings settings);
  }

  public interface ISettingsStepState {
    IStepController Controller { get; }
    ISettingsStepModelBase Model { get; }
  }
}

namespace Brarovo.Front.Common.MVCFramework.ModelInterfaces.ValueInput {
  public interface IDigitStringValueInputModel : IDisposable {
    string StringValue { get; }
    event EventHandler ValueChanged;
    void Reset();
  }

  public interface IMoneyValueInputModel : IDisposable {
    decimal DecimalValue { get; }
    event EventHandler ValueChanged;
  }

  public interface INumberValueInputModel : IDisposable {
    decimal DecimalValue { get; }
    event EventHandler ValueChanged;
  }
}

namespace Brarovo.Front.Model {
  public sealed class GroupSettings {
    public bool IsWaiterStation { get; set; }
  }

  /// <summary>Makes the front's models.</summary>
  public sealed class ModelFactoryBase {
    public static readonly ModelFactoryBase Instance = new ModelFactoryBase();

    public GroupSettings GroupSettings { get; } = new GroupSettings();

    public IDigitStringValueInputModel GetDigitStringValueInput(int maxLength, bool isPassword = false) { return new DigitStringValueInputModel(maxLength); }

    public IMoneyValueInputModel GetMoneyValueInput(decimal maxValue) { return new DecimalValueInputModel(2, maxValue); }

    public INumberValueInputModel GetNumberValueInput(int decimalPlaces, decimal maxValue) { return new DecimalValueInputModel(decimalPlaces, maxValue); }

    /// <summary>Refreshes the models of the orders from the front entities.</summary>
    public void UpdateOrders() { Orders = ServiceFactory.Instance.FrontEntities.GetAll<IBaseOrder>().ToList(); }

    public IList<IBaseOrder> Orders { get; private set; } = new List<IBaseOrder>();
  }

  /// <summary>Digits typed on a numpad, up to a length.</summary>
  public sealed class DigitStringValueInputModel : IDigitStringValueInputModel {
    private readonly int maxLength;
    private string value = string.Empty;

    public DigitStringValueInputModel(int maxLength) { this.maxLength = maxLength; }

    public event EventHandler ValueChanged;

    public string StringValue {
      get { return value; }
      set {
        var digits = new string((value ?? string.Empty).Where(char.IsDigit).Take(maxLength).ToArray());
        if (digits != this.value) {
          this.value = digits;
          ValueChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    public void Reset() { StringValue = string.Empty; }

    public void Dispose() { ValueChanged = null; }
  }

  /// <summary>A number typed on a numpad, rounded and bounded.</summary>
  public sealed class DecimalValueInputModel : IMoneyValueInputModel, INumberValueInputModel {
    private readonly int decimalPlaces;
    private readonly decimal maxValue;
    private decimal value;

    public DecimalValueInputModel(int decimalPlaces, decimal maxValue) {
      this.decimalPlaces = decimalPlaces;
      this.maxValue = maxValue;
    }

    public event EventHandler ValueChanged;

    public decimal DecimalValue {
      get { return value; }
      set {
        this.value = Math.Min(Math.Round(value, decimalPlaces), maxValue);
        ValueChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public void Dispose() { ValueChanged = null; }
  }
}

namespace Brarovo.Front.Model.Settings {
  /// <summary>
  /// The model of a settings step: it loads from and saves into its settings interface. Its dependency properties
  /// fire the typed callbacks they were registered with when their value changes.
  /// </summary>
  public abstract class SettingsStepModelBase<TModel, TSettings> : DependencyObject, ISettingsStepModelBase, IDisposable
    where TModel : SettingsStepModelBase<TModel, TSettings> where TSettings : class, ISettings {
    private static readonly Dictionary<DependencyProperty, Action<TModel, object, object>> Callbacks = new Dictionary<DependencyProperty, Action<TModel, object, object>>();

    private readonly Disposables disposables = new Disposables();

    protected SettingsStepModelBase(string title, string hint) {
      Title = title;
      Hint = hint;
    }

    protected static ServiceFactory Services => ServiceFactory.Instance;
    protected static ModelFactoryBase ModelFactory => ModelFactoryBase.Instance;

    public string Title { get; }
    public string Hint { get; }
    public bool IsValid { get; set; }

    protected static DependencyProperty Register<TProperty>(Expression<Func<TModel, TProperty>> property,
      Action<TModel, DpChangedEventArgs<TProperty>> callback = null) {
      var dp = DependencyProperty.Register(NameOf(property), typeof(TProperty), typeof(TModel), new PropertyMetadata(default(TProperty)));
      AddCallback(dp, callback);
      return dp;
    }

    protected static DependencyPropertyKey RegisterReadOnly<TProperty>(Expression<Func<TModel, TProperty>> property, TProperty defaultValue,
      Action<TModel, DpChangedEventArgs<TProperty>> callback = null) {
      var key = DependencyProperty.RegisterReadOnly(NameOf(property), typeof(TProperty), typeof(TModel), new PropertyMetadata(defaultValue));
      AddCallback(key.DependencyProperty, callback);
      return key;
    }

    protected new void SetValue(DependencyProperty property, object value) {
      var old = GetValue(property);
      // Mono's WindowsBase takes no null value: clearing the property gives its default, null.
      if (value == null) {
        ClearValue(property);
      } else {
        base.SetValue(property, value);
      }
      Changed(property, old, value);
    }

    protected new void SetValue(DependencyPropertyKey key, object value) {
      var old = GetValue(key.DependencyProperty);
      base.SetValue(key, value);
      Changed(key.DependencyProperty, old, value);
    }

    protected abstract void Load(TSettings entity);

    protected abstract void Save(TSettings entity);

    void ISettingsStepModelBase.Load(ISettings settings) { Load((TSettings)settings); }

    void ISettingsStepModelBase.Save(ISettings settings) { Save((TSettings)settings); }

    protected T AddDisposable<T>(T disposable) where T : IDisposable { return disposables.Add(disposable); }

    protected virtual void DisposeCore() {
      disposables.Dispose();
    }

    public void Dispose() { DisposeCore(); }

    private static string NameOf<TProperty>(Expression<Func<TModel, TProperty>> property) { return ((MemberExpression)property.Body).Member.Name; }

    private static void AddCallback<TProperty>(DependencyProperty dp, Action<TModel, DpChangedEventArgs<TProperty>> callback) {
      if (callback != null) {
        Callbacks[dp] = (model, oldValue, newValue) => callback(model, new DpChangedEventArgs<TProperty>((TProperty)oldValue, (TProperty)newValue));
      }
    }

    private void Changed(DependencyProperty property, object oldValue, object newValue) {
      Action<TModel, object, object> callback;
      if (!Equals(oldValue, newValue) && Callbacks.TryGetValue(property, out callback)) {
        callback((TModel)this, oldValue, newValue);
      }
    }
  }

  /// <summary>The host's step that asks for a time interval.</summary>
  public sealed class TimeIntervalStepModel : SettingsStepModelBase<TimeIntervalStepModel, IntervalReportSettings> {
    public TimeIntervalStepModel() : base("Period", "Choose the period") { }

    public DateTime DateBegin { get; set; }
    public DateTime DateEnd { get; set; }

    protected override void Load(IntervalReportSettings entity) {
      DateBegin = entity.DateBegin;
      DateEnd = entity.DateEnd;
      IsValid = DateBegin <= DateEnd;
    }

    protected override void Save(IntervalReportSettings entity) {
      entity.DateBegin = DateBegin;
      entity.DateEnd = DateEnd;
    }
  }
}

namespace Brarovo.Front.Main.Settings {
  /// <summary>A step of a settings dialog: its controller, its model and its view.</summary>
  public sealed class SettingsStepState : ISettingsStepState {
    private readonly object view;

    public SettingsStepState(IStepController controller, ISettingsStepModelBase model, View view) {
      Controller = controller;
      Model = model;
      this.view = view;
    }

    public IStepController Controller { get; }
    public ISettingsStepModelBase Model { get; }
  }

  /// <summary>Where a plug-in's configuration page may be entered.</summary>
  public static class PluginConfigPageRequirements {
    public static readonly PluginRequirement LocalService = new PluginRequirement(() => ServiceFactory.Instance.LocalDevices.LocalTerminal != null);
  }

  public sealed class PluginRequirement {
    private readonly Func<bool> match;

    public PluginRequirement(Func<bool> match) { this.match = match; }

    public bool IsMatch() { return match(); }
  }
}

namespace Brarovo.Front.Main.MVC.States {
  /// <summary>A screen of the front.</summary>
  public abstract class ScreenState : IScreenState, IDisposable {
    private readonly Disposables disposables = new Disposables();
    private object view;

    protected View View {
      get { return (View)view; }
      set { view = value; }
    }

    public bool BeforeEnter(IScreenState oldState, bool navigatingBackward) { return BeforeEnterOverride(oldState, navigatingBackward); }

    protected virtual bool BeforeEnterOverride(IScreenState oldState, bool navigatingBackward) { return true; }

    public abstract void Enter();

    protected T AddDisposable<T>(T disposable) where T : IDisposable { return disposables.Add(disposable); }

    public void Dispose() {
      disposables.Dispose();
    }
  }

}

namespace Brarovo.Front.Common.MVCFramework.Validation {
  /// <summary>A popup that gives a result.</summary>
  public abstract class PopupState<TResult> : IDisposable {
    private readonly Disposables disposables = new Disposables();

    protected static ModelFactoryBase ModelFactory => ModelFactoryBase.Instance;
    protected IInputObservable InputEvents => CardProcessor.Instance;

    public abstract View Enter(IPopup popup);

    protected abstract TResult ConvertResult(object result);

    public TResult GetResult(object result) { return ConvertResult(result); }

    protected static bool IsDialogResultOk(object result) { return result is DialogResult && (DialogResult)result == DialogResult.Ok; }

    protected static TView GetView<TView>(object model) where TView : View, new() { return new TView { DataContext = model }; }

    protected T AddDisposable<T>(T disposable) where T : IDisposable { return disposables.Add(disposable); }

    public void Dispose() {
      disposables.Dispose();
    }
  }
}

namespace Brarovo.Front.Main.MVC {
  public sealed class ViewFactory {
    public static readonly ViewFactory Instance = new ViewFactory();

    public TView GetView<TView>() where TView : View, new() { return new TView(); }
  }

  /// <summary>What screens see of the front.</summary>
  public static class ViewState {
    public static ServiceFactory Services => ServiceFactory.Instance;
    public static ViewManager ViewManager => Controller.ViewManager;
    public static ViewFactory ViewFactory => ViewFactory.Instance;
  }

  public sealed class StepControllers {
    public IStepController GetStep(ISettingsStepModelBase model) { return new StepController<ISettingsStepModelBase>(model); }
  }

  /// <summary>
  /// The front's navigation, dialogs and popups. Without WPF nothing is shown: screens are entered in code, settings
  /// steps are walked without input, and a progress bar runs its action directly.
  /// </summary>
  public sealed class ViewManager {
    private readonly Stack<ScreenState> screens = new Stack<ScreenState>();

    public Dictionary<string, Type> PluginScreens { get; } = new Dictionary<string, Type>();
    public MessageBoxService MessageBox { get; } = new MessageBoxService();
    public StepControllers Controllers { get; } = new StepControllers();
    public object BackgroundRunner { get; } = new object();
    public IBaseOrder CashPageOrder { get; private set; }
    public IReport ShownReport { get; private set; }

    public void RegisterPluginScreen<TState>(string name) where TState : ScreenState, new() { PluginScreens[name] = typeof(TState); }

    public bool NavigateTo(ScreenState screen) {
      if (!screen.BeforeEnter(screens.Count == 0 ? null : screens.Peek(), false)) {
        return false;
      }
      screens.Push(screen);
      screen.Enter();
      return true;
    }

    public void NavigateBackSafe() {
      if (screens.Count > 0) {
        screens.Pop().Dispose();
      }
    }

    public ICashRegister ChooseCashRegister(IList<ICashRegister> cashRegisters) { return cashRegisters.FirstOrDefault(); }

    public T ShowChooserPopup<T>(IList<T> items, string title) { return items.FirstOrDefault(); }

    public ISettingsStepState GetTimeIntervalStep(bool withTime) {
      var model = new TimeIntervalStepModel();
      return new SettingsStepState(Controllers.GetStep(model), model, null);
    }

    /// <summary>Walks the steps: each loads, is entered and left, and saves into the settings when valid.</summary>
    public bool ShowSettings(List<ISettingsStepState> steps, ISettings settings, string title, bool canCancel) {
      foreach (var step in steps) {
        step.Model.Load(settings);
        step.Controller.OnEnterStep();
        step.Controller.OnLeaveStep();
        if (!step.Model.IsValid) {
          return false;
        }
        step.Model.Save(settings);
      }
      return true;
    }

    public void ExecuteWithProgressBar(Action action, string progressText) { action(); }

    public T ExecuteWithProgressBar<T>(Func<T> action, string progressText) { return action(); }

    public TResult ShowPopupWithResult<TResult>(PopupState<TResult> state) {
      var popup = new Brarovo.Front.Controllers.Core.Popup();
      using (state) {
        state.Enter(popup);
        return state.GetResult(popup.Result);
      }
    }

    public bool TryNavigateToCashPage(OrdersPaymentInfo paymentInfo, decimal sum, object paymentType, bool isPrepay, bool isBill,
      Brarovo.CashServer.LockInfo.ILockedObjectsToken token, object onPaid, object onCancelled) {
      CashPageOrder = paymentInfo.Order;
      return true;
    }

    public void NavigateToReports(List<IReport> reports, IReport selected, ICashRegister cashRegister) {
      ShownReport = selected;
      ServiceFactory.Instance.Reports.Run(selected);
    }
  }
}

namespace Brarovo.CashServer.Services.Data.Orders {
  public sealed class OrderSplitInfo {
    public OrderSplitInfo(ICashRegister cashRegister, object split) { CashRegister = cashRegister; }

    public ICashRegister CashRegister { get; }
  }

  public sealed class OrdersPaymentInfo {
    public OrdersPaymentInfo(IBaseOrder order, OrderSplitInfo splitInfo) {
      Order = order;
      SplitInfo = splitInfo;
    }

    public IBaseOrder Order { get; }
    public OrderSplitInfo SplitInfo { get; }
  }
}

namespace Brarovo.Common.Localization {
  public static class PermissionLocalization {
    public static string GetLocalName(this Permission permission) {
      switch (permission) {
        case Permission.PAYMENT_SYSTEM_ADMINISTRATION: return "Payment system administration";
        case Permission.CAN_DEPOSIT_PAYMENT_BY_CARD_NUMBER: return "Payment by card number";
        default: return permission.ToString();
      }
    }
  }
}

namespace Brarovo.Front.Localization.Resources {
  public static class CommonUILocalResources {
    public static string Warning => "Warning";
    public static string EmployeeCard => "Employee card";
    public static string EmployeeCardHint => "Swipe the employee card or type the PIN";
    public static string AprovePermissionPattern => "Approve the permission \"{0}\"";
  }

  public static class MessagesResources {
    public static string Plastek => "Plastek";
  }
}

namespace Brarovo.Front.PrintTemplates {
  public static class PrintUtils {
    public static string FormatPrice(decimal sum) { return sum.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture); }
  }
}
