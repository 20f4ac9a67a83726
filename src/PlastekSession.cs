/*
 * A persisted front entity that tracks one Plastek driver session for a card-processing device
 * through the NEW, OPENING, OPENED, CLOSING and CLOSED states. Open and Close each run under one
 * lock. Each sets a transitional state, calls the driver, then moves forward on a result of the
 * expected type or rolls back. The entity is saved, or deleted once closed.
 */
using log4net;
using Brarovo.CashServer.Data.Entities;
using Brarovo.CashServer.Data.Entities.CashServerEntities;
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using System;

namespace Brarovo.CashServer.PaymentSystem.Plastek {
  [FrontRootEntity]
  public sealed class PlastekSession : SynchronizedFrontEntity {

    /// <summary>
    /// Marked transient and guards every state read and transition. Open and Close hold it across
    /// the driver call, so state getters on other threads wait until that call returns.
    /// </summary>
    [Transient]
    private readonly object syncObject = new object();

    private CardProcessingDevice device;
    public CardProcessingDevice Device { get { return device; } }

    private PlastekSessionState state;
    /// <summary>
    /// Counts OPENING as opened as well.
    /// </summary>
    public bool IsOpened {
      get {
        lock (syncObject) {
          return state == PlastekSessionState.OPENING
            || state == PlastekSessionState.OPENED;
        }
      }
    }

    private int? shiftId;
    public int? ShiftId { get { return shiftId; } private set { shiftId = value; } }

    public bool IsNew {
      get {
        lock (syncObject) {
          return state == PlastekSessionState.NEW;
        }
      }
    }

    public bool IsProcessing {
      get {
        lock (syncObject) {
          return state == PlastekSessionState.OPENING
            || state == PlastekSessionState.CLOSING;
        }
      }
    }

    public override bool FancyFormat { get { return true; } }

    private static ILog Log { get { return LogFactory.Instance.GetLogger(typeof(PlastekSession)); } }

    private PlastekSession() {
    }

    private PlastekSession(Guid id)
      : base(id) {
    }

    /// <summary>
    /// The only constructor here that sets the device and the NEW state; it gets a fresh id.
    /// </summary>
    public PlastekSession(CardProcessingDevice device)
      : base(Guid.NewGuid()) {
      this.device = device;
      state = PlastekSessionState.NEW;
    }
    
    public void Open() {
      lock (syncObject) {
        if (state != PlastekSessionState.NEW) {
          throw new BrarovoException("Incorrect PlastekSession state");
        }

        Log.Debug("Open Plastek session");

        state = PlastekSessionState.OPENING;

        // Any result that is not a PlastekOpenSessionResult, including null, rolls back to NEW so
        // the session can be opened again. The entity is saved in both cases.
        var openResult = PlastekDriverHelper.OpenSession() as PlastekOpenSessionResult;
        if (openResult != null) {
          state = PlastekSessionState.OPENED;
          ShiftId = openResult.TransactionId;
        } else {
          state = PlastekSessionState.NEW;
        }

        this.Save();
      }
    }
    
    public void Close() {
      lock (syncObject) {
        if (state != PlastekSessionState.OPENED) {
          throw new BrarovoException("Incorrect PlastekSession state");
        }

        Log.Debug("Close Plastek session");

        state = PlastekSessionState.CLOSING;
        // A missing shift id is sent as 0. On success the entity is deleted instead of saved. On
        // failure it returns to OPENED and is saved, so Close can be retried.
        if (PlastekDriverHelper.CloseSession(ShiftId ?? 0) is PlastekCloseSessionResult) {
          state = PlastekSessionState.CLOSED;
          ServiceFactory.Instance.FrontEntities.Delete(this);
        } else {
          state = PlastekSessionState.OPENED;
          this.Save();
        }
      }
    }
  }
}
