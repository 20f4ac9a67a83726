/*
 * Lazily created singleton that keeps the configured device's Plastek session in step with an open
 * or close request. It finds the current session among the stored front entities. It then opens or
 * closes that session under a static lock, reusing a NEW session or creating one.
 */
using System.Collections.Generic;
using System.Linq;
using log4net;
using Brarovo.CashServer.Services;
using Brarovo.Framework.Common;


namespace Brarovo.CashServer.PaymentSystem.Plastek {
  public sealed class PlastekSessionManager {
    private static PlastekSessionManager instance;
    
    private static readonly object SyncObj = new object();

    private static ILog Log { get { return LogFactory.Instance.GetLogger(typeof(PlastekSessionManager)); } }

    public static PlastekSessionManager Instance {
      get {
        lock (SyncObj) {
          return instance ?? (instance = new PlastekSessionManager());
        }
      }
    }

    private static IEnumerable<PlastekSession> AllSessions {
      get { return ServiceFactory.Instance.FrontEntities.GetAll<PlastekSession>(); }
    }

    private static IEnumerable<PlastekSession> CurrentDeviceSessions {
      get { return AllSessions.Where(s => s.Device == PlastekConfigurationManager.Instance.Device); }
    }

    public PlastekSession CurrentSession {
      // SingleOrDefault throws if the device has more than one NEW or opened session; closed
      // sessions are ignored.
      get { return CurrentDeviceSessions.SingleOrDefault(s => s.IsNew || s.IsOpened); }
    }

    public void UpdateSessionStatus(bool open) {
      // Skips the request while a session is opening or closing.
      if (CurrentSession != null && CurrentSession.IsProcessing) {
        return;
      }

      if (open && (CurrentSession == null || !CurrentSession.IsOpened)) {
        OpenSession();
      } else if (!open && CurrentSession != null && CurrentSession.IsOpened) {
        CloseSession();
      }
    }

    public void OpenSession() {
      lock (SyncObj) {
        if (CurrentSession != null && CurrentSession.IsOpened) {
          Log.Debug("Session already opened.");
          return;
        }

        var session = CurrentSession;
        // A NEW session left after a failed open is reused instead of creating another.
        if (session == null || !session.IsNew) {
          Log.Debug("Creating new session.");
          session = new PlastekSession(PlastekConfigurationManager.Instance.Device);
        }

        session.Open();
      }
    }

    public void CloseSession() {
      lock (SyncObj) {
        if (CurrentSession == null || !CurrentSession.IsOpened) {
          Log.Debug("Session already closed.");
          return;
        }

        CurrentSession.Close();
      }
    }
  }
}
