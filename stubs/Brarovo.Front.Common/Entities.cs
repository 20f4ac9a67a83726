// Stands in for the host (Brarovo cash server): entities, their registries and listeners, devices, users and cafe sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.ContainerBinding;
using Brarovo.Data;
using Brarovo.Framework.Common;

namespace Brarovo.CashServer.Data.Entities {
  /// <summary>Marks an entity that the front stores on its own.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class FrontRootEntityAttribute : Attribute { }

  /// <summary>A front entity that the front replicates to the back office.</summary>
  public abstract class SynchronizedFrontEntity : Entity {
    protected SynchronizedFrontEntity() { }

    protected SynchronizedFrontEntity(Guid id) : base(id) { }

    public virtual bool FancyFormat => false;
  }
}

namespace Brarovo.CashServer.Data.Entities.CashServerEntities {
  public sealed class CardProcessingDevice : Entity {
    public CardProcessingDevice(Guid id, string friendlyName) : base(id) { FriendlyName = friendlyName; }

    public string FriendlyName { get; }
  }
}

namespace Brarovo.CashServer.Services.Data.ContainerBinding {
  public sealed class EntityChangedEventArgs<T> : EventArgs {
    public EntityChangedEventArgs(T entity) { Entity = entity; }

    public T Entity { get; }
  }
}

namespace Brarovo.CashServer.Services.Data {
  public abstract class Entity {
    protected Entity() : this(Guid.NewGuid()) { }

    protected Entity(Guid id) { Id = id; }

    public Guid Id { get; private set; }
    public bool Deleted { get; set; }
  }

  public interface IPointOfSale {
    Guid Id { get; }
    string Name { get; }
  }

  public interface ICashRegister {
    Guid Id { get; }
    string FriendlyName { get; }
  }

  public interface IUser {
    Guid Id { get; }
    string Name { get; }
    string Pin { get; }
    bool OnlyForPlugins { get; }
    ICollection<Permission> Permissions { get; }
  }

  public interface ICafeSession {
    Guid Id { get; }
    ICashRegister CashRegister { get; }
    DateTime OpenDate { get; }
    bool IsClosed { get; }
    CafeSessionCloseInfo CloseInfo { get; }
  }

  public sealed class CafeSessionCloseInfo {
    public CafeSessionCloseInfo(DateTime closeDate) { CloseDate = closeDate; }

    public DateTime CloseDate { get; }
  }

  public sealed class Terminal {
    public Terminal(string friendlyName) { FriendlyName = friendlyName; }

    public string FriendlyName { get; }
  }

  public sealed class PointOfSale : Entity, IPointOfSale {
    public PointOfSale(string name) { Name = name; }

    public string Name { get; }
  }

  public sealed class CashRegister : Entity, ICashRegister {
    public CashRegister(string friendlyName) { FriendlyName = friendlyName; }

    public string FriendlyName { get; }
  }

  public sealed class User : Entity, IUser {
    public User(string name, string pin, params Permission[] permissions) {
      Name = name;
      Pin = pin;
      Permissions = new HashSet<Permission>(permissions);
    }

    public string Name { get; }
    public string Pin { get; }
    public bool OnlyForPlugins { get; set; }
    public ICollection<Permission> Permissions { get; }
  }

  public sealed class UserSession {
    public UserSession(IUser user) { User = user; }

    public IUser User { get; }
  }
}

namespace Brarovo.CashServer.Services {
  /// <summary>Entities in memory by id; saving one tells the listeners of its type.</summary>
  public sealed class EntityRegistry {
    private readonly Dictionary<Guid, object> entities = new Dictionary<Guid, object>();
    private readonly List<KeyValuePair<Type, Delegate>> listeners = new List<KeyValuePair<Type, Delegate>>();

    public void Save(Entity entity) {
      entities[entity.Id] = entity;
      Notify(entity);
    }

    public void Delete(Entity entity) {
      entities.Remove(entity.Id);
      Notify(entity);
    }

    public T Get<T>(Guid id) {
      object entity;
      return entities.TryGetValue(id, out entity) && entity is T ? (T)entity : default(T);
    }

    public IEnumerable<T> GetAll<T>() { return entities.Values.OfType<T>().ToList(); }

    public IEnumerable<T> GetAllNotDeleted<T>() { return GetAll<T>().Where(e => !(e is Entity) || !((Entity)(object)e).Deleted).ToList(); }

    public IEnumerable<T> GetAllNotDeleted<T>(Func<T, bool> predicate) { return GetAllNotDeleted<T>().Where(predicate).ToList(); }

    public void AddListener<T>(Action<EntityChangedEventArgs<T>> listener) { listeners.Add(new KeyValuePair<Type, Delegate>(typeof(T), listener)); }

    public void RemoveListener<T>(Action<EntityChangedEventArgs<T>> listener) {
      listeners.RemoveAll(l => l.Key == typeof(T) && Equals(l.Value, listener));
    }

    private void Notify(object entity) {
      foreach (var listener in listeners.Where(l => l.Key.IsInstanceOfType(entity)).ToList()) {
        var argsType = typeof(EntityChangedEventArgs<>).MakeGenericType(listener.Key);
        listener.Value.DynamicInvoke(Activator.CreateInstance(argsType, entity));
      }
    }
  }

  public sealed class LocalDevicesService {
    private readonly List<ICashRegister> cashRegisters = new List<ICashRegister>();

    public Terminal LocalTerminal { get; set; }
    public IPointOfSale DefaultPointOfSale { get; set; }
    public ICashRegister DefaultCashRegister { get; set; }
    public IEnumerable<ICashRegister> CashRegisters => cashRegisters;

    public void AddCashRegister(ICashRegister cashRegister) {
      cashRegisters.Add(cashRegister);
      if (DefaultCashRegister == null) {
        DefaultCashRegister = cashRegister;
      }
    }
  }

  public sealed class UsersService {
    public UserSession ActiveSession { get; private set; }

    public void LogIn(IUser user) { ActiveSession = user == null ? null : new UserSession(user); }
  }

  /// <summary>Cash shifts (cafe sessions) of the cash registers, kept as front entities.</summary>
  public sealed class CafeSessionsService {
    private static IEnumerable<Brarovo.CashServer.Data.CafeSession> All =>
      ServiceFactory.Instance.FrontEntities.GetAll<Brarovo.CashServer.Data.CafeSession>();

    /// <summary>The latest cafe session of the cash register, or null.</summary>
    public ICafeSession this[ICashRegister cashRegister] =>
      All.Where(s => s.CashRegister == cashRegister).OrderBy(s => s.OpenDate).LastOrDefault();

    public bool IsAllCafeSessionsClosed => All.All(s => s.IsClosed);

    public bool IsCafeSessionOpen(ICashRegister cashRegister) {
      var session = this[cashRegister];
      return session != null && !session.IsClosed;
    }

    public ICafeSession Open(ICashRegister cashRegister, DateTime openDate) {
      if (IsCafeSessionOpen(cashRegister)) {
        throw new BrarovoException("The cash shift is already open");
      }
      var session = new Brarovo.CashServer.Data.CafeSession(cashRegister, openDate);
      ServiceFactory.Instance.FrontEntities.Save(session);
      return session;
    }

    /// <summary>Closes the cash shift, then prints the reports that are printed on its close.</summary>
    public void Close(ICashRegister cashRegister, DateTime closeDate) {
      if (!IsCafeSessionOpen(cashRegister)) {
        throw new BrarovoException("The cash shift is not open");
      }
      var session = (Brarovo.CashServer.Data.CafeSession)this[cashRegister];
      session.Close(closeDate);
      ServiceFactory.Instance.FrontEntities.Save(session);
      ServiceFactory.Instance.Reports.PrintSessionCloseReports(cashRegister);
    }
  }
}

namespace Brarovo.Data {
  /// <summary>The back office's Plastek mapping: the device and terminal settings of each point of sale.</summary>
  public sealed class PlastekMapping : Entity {
    public Dictionary<IPointOfSale, Brarovo.CashServer.Data.Entities.CashServerEntities.CardProcessingDevice> PointToDevice { get; } =
      new Dictionary<IPointOfSale, Brarovo.CashServer.Data.Entities.CashServerEntities.CardProcessingDevice>();

    public Dictionary<IPointOfSale, PlastekTerminalSettings> PointToSettings { get; } = new Dictionary<IPointOfSale, PlastekTerminalSettings>();

    public bool BonusEnabled { get; set; }

    public static PlastekMapping Instance {
      get {
        var mapping = ServiceFactory.Instance.ServerEntities.GetAllNotDeleted<PlastekMapping>().SingleOrDefault();
        if (mapping == null) {
          throw new BrarovoException("There is no Plastek mapping");
        }
        return mapping;
      }
    }

    public PlastekTerminalSettings GetCurrentPointOfSaleSettings() {
      PlastekTerminalSettings settings;
      var pointOfSale = ServiceFactory.Instance.LocalDevices.DefaultPointOfSale;
      if (pointOfSale == null || !PointToSettings.TryGetValue(pointOfSale, out settings)) {
        throw new BrarovoException("There are no Plastek terminal settings for the current point of sale");
      }
      return settings;
    }
  }
}
