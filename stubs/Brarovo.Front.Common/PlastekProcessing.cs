// Stands in for Plastek processing (the card-processing server), in process and in memory, and for the Plastek web
// service client (Brarovo.Common.Plastek) that reads card info from it.
//
// Rules it applies:
// - Card accounts: status (values of PlastekCardStatus), balance, total paid in, total paid out, bonus percent (5 %
//   for every card), and activation, last-use and expiry (a year after activation) times. A card it does not know is not activated.
// - Card operations need an open session of the task's terminal; card info and reports do not.
// - Activation (1) takes a card that is not active, makes it active and pays the sum in. Activation with bonus (80)
//   does the same and pays in the card's bonus percent of the sum as bonus.
// - Pay in (3), pay in bonus (81: the bonus percent of the sum), pay out (2), authorization (73), its confirmation (82)
//   and its void (74), lock (23), return (24), void (46) and replace (48) take an active card; unlock (25) takes a
//   blocked one. An unknown card or one never activated is refused with NCode 8; a blocked card, or any other status,
//   is refused as such.
// - Pay out and authorization need the balance (with the authorization's sum to add) to cover the sum.
// - Confirmation pays in the sum to add and pays out the sum of an open authorization; void closes it unconfirmed.
// - Void undoes a pay in, pay in bonus or pay out of the card once; return gives back at most the sum of a pay out of
//   the card. Both log a negative sum and the voided transaction in SecondTransactionId.
// - Replace moves the balance of an active card to a new card and marks the old one replaced.
// - Every operation gets a new transaction id (above 100000) and is logged with its code (PlastekDriverHelper's
//   table), UTC time to the second, card, sum, balance after it, terminal and login. Reports read the log of the
//   task's terminal (the card report: of every terminal) from the start time to the end time, both included.
// - An answer carries a message: what was done, or why it was refused. A refusal answers Success = false, the message, details "<message>@<terminal>|<login>" and an NCode.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brarovo.Data;

namespace Brarovo.Common.Plastek {
  public sealed class PlastekProcessing {
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss";
    private const int NotActivated = 8;
    private const int Refused = 1;
    private const decimal BonusPercent = 5m;

    public static readonly PlastekProcessing Instance = new PlastekProcessing();

    private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    private readonly List<Operation> log = new List<Operation>();
    private readonly Dictionary<string, int> openShifts = new Dictionary<string, int>();
    private readonly Dictionary<int, Authorization> authorizations = new Dictionary<int, Authorization>();
    private int lastTransactionId = 100000;
    private int lastAuthId;

    /// <summary>Issues an active card with a balance, as the processing company does.</summary>
    public void IssueCard(string number, decimal balance) {
      lock (this) {
        accounts[number] = new Account { Status = PlastekCardStatus.STATUS_ACTIVE.Value, Balance = balance, TotalPayIn = balance, BonusPercent = BonusPercent, ActivationTime = DateTime.UtcNow };
      }
    }

    public AgentPostResult Execute(PlastekTask task, PlastekSettings settings) {
      lock (this) {
        var context = new Context(task.TerminalSettings.TerminalId, settings);
        try {
          return Run(task, context);
        } catch (Refusal refusal) {
          return new AgentErrorResult {
            Success = false,
            Message = refusal.Message,
            Details = string.Format("{0}@{1}|{2}", refusal.Message, context.Terminal, context.Settings.Login),
            NCode = refusal.Code
          };
        }
      }
    }

    /// <summary>The card's status and balance as the web service gives them.</summary>
    public PlastekCustomerCardInfo GetCardInfo(string cardNumber) {
      lock (this) {
        Account account;
        if (!accounts.TryGetValue(cardNumber, out account)) {
          throw new PlastekServiceException(NotActivated, string.Format("Card {0} is not activated", cardNumber));
        }
        return new PlastekCustomerCardInfo(PlastekCardStatus.VALUES.First(s => s.Value == account.Status), (double)account.Balance);
      }
    }

    private AgentPostResult Run(PlastekTask task, Context context) {
      if (task is PlastekOpenSessionTask) return OpenSession(context);
      if (task is PlastekCloseSessionTask) return CloseSession((PlastekCloseSessionTask)task, context);
      if (task is PlastekCardInfoTask) return CardInfo(((PlastekCardInfoTask)task).Card.Number, context);
      if (task is PlastekCardReportTask) return CardReport((PlastekCardReportTask)task, context);
      if (task is PlastekSummaryReportTask) return SummaryReport((PlastekSummaryReportTask)task, context);
      if (task is PlastekOperationsReportTask) return OperationsReport((PlastekOperationsReportTask)task, context);

      if (!openShifts.ContainsKey(context.Terminal)) {
        throw new Refusal(Refused, "No open Plastek session on terminal " + context.Terminal);
      }
      if (task is PlastekActivateCardTask) return ActivateCard((PlastekActivateCardTask)task, context);
      if (task is PlastekActivateBonusTask) return ActivateBonus((PlastekActivateBonusTask)task, context);
      if (task is PlastekPayInTask) return PayIn((PlastekPayInTask)task, context);
      if (task is PlastekPayInBonusTask) return PayInBonus((PlastekPayInBonusTask)task, context);
      if (task is PlastekPayOutTask) return PayOut((PlastekPayOutTask)task, context);
      if (task is PlastekReturnPaymentTask) return Return((PlastekReturnPaymentTask)task, context);
      if (task is PlastekVoidTransactionTask) return Void((PlastekVoidTransactionTask)task, context);
      if (task is PlastekAuthorizationTask) return Authorize((PlastekAuthorizationTask)task, context);
      if (task is PlastekConfirmAuthorizationTask) return Confirm((PlastekConfirmAuthorizationTask)task, context);
      if (task is PlastekVoidAuthorizationTask) return VoidAuthorization((PlastekVoidAuthorizationTask)task, context);
      if (task is PlastekLockCardTask) return Lock(((PlastekLockCardTask)task).Card.Number, context);
      if (task is PlastekUnlockCardTask) return Unlock(((PlastekUnlockCardTask)task).Card.Number, context);
      if (task is PlastekReplaceCardTask) return Replace((PlastekReplaceCardTask)task, context);
      throw new Refusal(Refused, "Unknown task " + task.GetType().Name);
    }

    private AgentPostResult OpenSession(Context context) {
      if (openShifts.ContainsKey(context.Terminal)) {
        throw new Refusal(Refused, "The Plastek session is already open on terminal " + context.Terminal);
      }
      var operation = Log(64, null, 0, context);
      openShifts[context.Terminal] = operation.TransactionId;
      return Fill(new PlastekOpenSessionResult(), operation, context);
    }

    private AgentPostResult CloseSession(PlastekCloseSessionTask task, Context context) {
      int shiftId;
      if (!openShifts.TryGetValue(context.Terminal, out shiftId) || shiftId != task.ShiftId) {
        throw new Refusal(Refused, string.Format("Plastek session {0} is not open on terminal {1}", task.ShiftId, context.Terminal));
      }
      openShifts.Remove(context.Terminal);
      return Fill(new PlastekCloseSessionResult { ShiftId = shiftId }, Log(65, null, 0, context), context);
    }

    private AgentPostResult CardInfo(string number, Context context) {
      Account account;
      if (!accounts.TryGetValue(number, out account)) {
        throw new Refusal(NotActivated, string.Format("Card {0} is not activated", number));
      }
      var operation = Log(5, number, 0, context);
      return Fill(new PlastekCardInfoResult {
        Status = account.Status,
        Balance = account.Balance,
        TotalBalance = account.TotalPayIn,
        TotalPayment = account.TotalPayOut,
        BonusPercent = account.BonusPercent,
        ActivationTime = Format(account.ActivationTime),
        LastUsedTime = Format(account.LastUsedTime),
        ExpirationTime = Format(account.ActivationTime?.AddYears(1))
      }, operation, context);
    }

    private AgentPostResult ActivateCard(PlastekActivateCardTask task, Context context) {
      var account = NewAccount(task.Card.Number);
      account.Balance += task.Sum;
      account.TotalPayIn += task.Sum;
      var operation = Log(1, task.Card.Number, task.Sum, context);
      return Fill(new PlastekActivateCardResult { Sum = task.Sum, Balance = account.Balance }, operation, context);
    }

    private AgentPostResult ActivateBonus(PlastekActivateBonusTask task, Context context) {
      var account = NewAccount(task.Card.Number);
      var bonus = Bonus(account, task.Sum);
      var operation = Log(80, task.Card.Number, bonus, context);
      return Fill(new PlastekActivateBonusResult { Sum = task.Sum, Balance = account.Balance, BonusPercent = account.BonusPercent, Bonus = bonus }, operation, context);
    }

    private AgentPostResult PayIn(PlastekPayInTask task, Context context) {
      var account = Active(task.Card.Number);
      account.Balance += task.Sum;
      account.TotalPayIn += task.Sum;
      var operation = Log(3, task.Card.Number, task.Sum, context);
      return Fill(new PlastekPayInResult { Sum = task.Sum, Balance = account.Balance, TotalBalance = account.TotalPayIn }, operation, context);
    }

    private AgentPostResult PayInBonus(PlastekPayInBonusTask task, Context context) {
      var account = Active(task.Card.Number);
      var bonus = Bonus(account, task.Sum);
      var operation = Log(81, task.Card.Number, bonus, context);
      return Fill(new PlastekPayInBonusResult { Sum = task.Sum, Balance = account.Balance, TotalBalance = account.TotalPayIn, Bonus = bonus }, operation, context);
    }

    private AgentPostResult PayOut(PlastekPayOutTask task, Context context) {
      var account = Active(task.Card.Number);
      Cover(account, task.Sum, 0);
      account.Balance -= task.Sum;
      account.TotalPayOut += task.Sum;
      var operation = Log(2, task.Card.Number, task.Sum, context);
      return Fill(new PlastekPayOutResult { Sum = task.Sum, Balance = account.Balance, TotalPayment = account.TotalPayOut, Bonus = 0m }, operation, context);
    }

    private AgentPostResult Return(PlastekReturnPaymentTask task, Context context) {
      var account = Active(task.Card.Number);
      var returned = Undoable(task.Card.Number, task.ReturnedTransactionId, 2);
      if (task.Sum <= 0 || task.Sum > returned.Sum) {
        throw new Refusal(Refused, string.Format("The sum to return is more than transaction {0} paid", returned.TransactionId));
      }
      returned.Undone = true;
      account.Balance += task.Sum;
      account.TotalPayOut -= task.Sum;
      var operation = Log(24, task.Card.Number, -task.Sum, context, returned.TransactionId);
      return Fill(new PlastekReturnPaymentResult { Balance = account.Balance, ReturnedTransactionId = returned.TransactionId }, operation, context);
    }

    private AgentPostResult Void(PlastekVoidTransactionTask task, Context context) {
      var account = Active(task.Card.Number);
      var voided = Undoable(task.Card.Number, task.VoidedTransactionId, 2, 3, 81);
      var delta = voided.OperationType == 2 ? voided.Sum : -voided.Sum;
      voided.Undone = true;
      account.Balance += delta;
      if (voided.OperationType == 2) {
        account.TotalPayOut -= voided.Sum;
      } else {
        account.TotalPayIn -= voided.Sum;
      }
      var operation = Log(46, task.Card.Number, -voided.Sum, context, voided.TransactionId);
      return Fill(new PlastekVoidTransactionResult { Balance = account.Balance, VoidedTransactionId = voided.TransactionId }, operation, context);
    }

    private AgentPostResult Authorize(PlastekAuthorizationTask task, Context context) {
      var account = Active(task.CardNumber);
      Cover(account, task.Sum, task.SumAdd);
      var authorization = new Authorization { AuthId = ++lastAuthId, CardNumber = task.CardNumber };
      authorizations[authorization.AuthId] = authorization;
      var operation = Log(73, task.CardNumber, task.Sum, context);
      return Fill(new PlastekAuthorizationResult { AuthId = authorization.AuthId, Balance = account.Balance }, operation, context);
    }

    private AgentPostResult Confirm(PlastekConfirmAuthorizationTask task, Context context) {
      var account = Active(task.CardNumber);
      var authorization = OpenAuthorization(task.AuthId, task.CardNumber);
      Cover(account, task.Sum, task.SumAdd);
      authorization.Closed = true;
      account.Balance += task.SumAdd - task.Sum;
      account.TotalPayIn += task.SumAdd;
      account.TotalPayOut += task.Sum;
      return Fill(new PlastekConfirmAuthorizationResult(), Log(82, task.CardNumber, task.Sum, context), context);
    }

    private AgentPostResult VoidAuthorization(PlastekVoidAuthorizationTask task, Context context) {
      Active(task.CardNumber);
      OpenAuthorization(task.AuthId, task.CardNumber).Closed = true;
      return Fill(new PlastekOperationTaskResult(), Log(74, task.CardNumber, 0, context), context);
    }

    private AgentPostResult Lock(string number, Context context) {
      Active(number).Status = PlastekCardStatus.STATUS_BLOCKED.Value;
      return Fill(new PlastekLockCardResult(), Log(23, number, 0, context), context);
    }

    private AgentPostResult Unlock(string number, Context context) {
      var account = Known(number);
      if (account.Status != PlastekCardStatus.STATUS_BLOCKED.Value) {
        throw new Refusal(Refused, string.Format("Card {0} is not blocked", number));
      }
      account.Status = PlastekCardStatus.STATUS_ACTIVE.Value;
      return Fill(new PlastekUnlockCardResult(), Log(25, number, 0, context), context);
    }

    private AgentPostResult Replace(PlastekReplaceCardTask task, Context context) {
      var old = Active(task.CardNumber);
      var account = NewAccount(task.NewCard.Number);
      account.Balance = old.Balance;
      account.TotalPayIn = old.TotalPayIn;
      account.TotalPayOut = old.TotalPayOut;
      old.Balance = 0;
      old.Status = PlastekCardStatus.STATUS_REPLACED.Value;
      return Fill(new PlastekReplaceCardResult(), Log(48, task.NewCard.Number, 0, context), context);
    }

    private AgentPostResult OperationsReport(PlastekOperationsReportTask task, Context context) {
      var result = Report(new PlastekOperationsReportResult { MerchantId = context.Settings.MerchantId, LocationId = context.Settings.LocationId }, task, context);
      result.Report.AddRange(Between(task, context).Select(o =>
        new PlastekOperationsReportItem(o.TransactionId, Format(o.Time), o.CardNumber, "Plastek", o.OperationType, "operation " + o.OperationType, o.Sum, o.Balance, o.SecondTransactionId)));
      return result;
    }

    private AgentPostResult SummaryReport(PlastekSummaryReportTask task, Context context) {
      var result = Report(new PlastekSummaryReportResult(), task, context);
      result.Report.AddRange(Between(task, context).GroupBy(o => o.OperationType).OrderBy(g => g.Key)
        .Select(g => new PlastekSummaryReportItem { OperationType = g.Key, Count = g.Count(), Sum = g.Sum(o => o.Sum) }));
      return result;
    }

    private AgentPostResult CardReport(PlastekCardReportTask task, Context context) {
      var result = Report(new PlastekCardReportResult(), task, context);
      result.Report.AddRange(Between(task, null).Where(o => o.CardNumber == task.CardNumber).Select(o => new PlastekCardReportItem {
        TransactionId = o.TransactionId, OperationTime = Format(o.Time), OperationType = o.OperationType, LocationName = o.Location,
        TerminalId = o.Terminal, Login = o.Login, Sum = o.Sum, Balance = o.Balance
      }));
      return result;
    }

    private Account NewAccount(string number) {
      Account account;
      if (accounts.TryGetValue(number, out account) && account.Status != PlastekCardStatus.STATUS_NOT_REGISTERED.Value) {
        throw new Refusal(Refused, string.Format("Card {0} is already activated", number));
      }
      account = new Account { Status = PlastekCardStatus.STATUS_ACTIVE.Value, BonusPercent = BonusPercent, ActivationTime = DateTime.UtcNow };
      accounts[number] = account;
      return account;
    }

    private Account Known(string number) {
      Account account;
      if (number == null || !accounts.TryGetValue(number, out account) || account.Status == PlastekCardStatus.STATUS_NOT_REGISTERED.Value) {
        throw new Refusal(NotActivated, string.Format("Card {0} is not activated", number));
      }
      return account;
    }

    private Account Active(string number) {
      var account = Known(number);
      if (account.Status == PlastekCardStatus.STATUS_BLOCKED.Value) {
        throw new Refusal(Refused, string.Format("Card {0} is blocked", number));
      }
      if (account.Status != PlastekCardStatus.STATUS_ACTIVE.Value) {
        throw new Refusal(Refused, string.Format("Card {0} is not active", number));
      }
      account.LastUsedTime = DateTime.UtcNow;
      return account;
    }

    private static void Cover(Account account, decimal sum, decimal sumToAdd) {
      if (account.Balance + sumToAdd < sum) {
        throw new Refusal(Refused, string.Format(CultureInfo.InvariantCulture, "Insufficient funds: the balance is {0:0.00}", account.Balance));
      }
    }

    private static decimal Bonus(Account account, decimal sum) {
      var bonus = Math.Round(sum * account.BonusPercent / 100, 2);
      account.Balance += bonus;
      account.TotalPayIn += bonus;
      return bonus;
    }

    private Operation Undoable(string number, int transactionId, params int[] operationTypes) {
      var operation = log.FirstOrDefault(o => o.TransactionId == transactionId && o.CardNumber == number && operationTypes.Contains(o.OperationType) && !o.Undone);
      if (operation == null) {
        throw new Refusal(Refused, string.Format("Transaction {0} of card {1} can't be voided", transactionId, number));
      }
      return operation;
    }

    private Authorization OpenAuthorization(int authId, string number) {
      Authorization authorization;
      if (!authorizations.TryGetValue(authId, out authorization) || authorization.Closed || authorization.CardNumber != number) {
        throw new Refusal(Refused, string.Format("Authorization {0} of card {1} is not open", authId, number));
      }
      return authorization;
    }

    private Operation Log(int operationType, string number, decimal sum, Context context, int secondTransactionId = 0) {
      Account account = null;
      var operation = new Operation {
        TransactionId = ++lastTransactionId,
        Time = Parse(Format(DateTime.UtcNow)),
        OperationType = operationType,
        CardNumber = number,
        Sum = sum,
        Balance = number != null && accounts.TryGetValue(number, out account) ? account.Balance : 0,
        SecondTransactionId = secondTransactionId,
        Terminal = context.Terminal,
        Login = context.Settings.Login,
        Location = context.Settings.LocationId
      };
      log.Add(operation);
      return operation;
    }

    private static T Fill<T>(T result, Operation operation, Context context) where T : PlastekOperationTaskResult {
      result.Success = true;
      result.Message = operation.CardNumber == null
        ? string.Format("Transaction {0} done", operation.TransactionId)
        : string.Format(CultureInfo.InvariantCulture, "Card {0}: transaction {1} done, balance {2:0.00}", operation.CardNumber, operation.TransactionId, operation.Balance);
      result.TransactionId = operation.TransactionId;
      result.OperationTime = Format(operation.Time);
      return Identify(result, context);
    }

    private static T Report<T>(T result, PlastekOperationsReportTask task, Context context) where T : PlastekReportTaskResult {
      result.Success = true;
      result.StartTime = task.StartTime;
      result.EndTime = task.EndTime;
      return Identify(result, context);
    }

    private static T Identify<T>(T result, Context context) where T : PlastekTaskResult {
      result.TerminalId = context.Terminal;
      result.Login = context.Settings.Login;
      return result;
    }

    private IEnumerable<Operation> Between(PlastekOperationsReportTask task, Context terminalOf) {
      var start = Parse(task.StartTime);
      var end = Parse(task.EndTime);
      return log.Where(o => o.Time >= start && o.Time <= end && (terminalOf == null || o.Terminal == terminalOf.Terminal)).ToList();
    }

    private static DateTime Parse(string time) {
      DateTime result;
      if (!DateTime.TryParseExact(time, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result)) {
        throw new Refusal(Refused, "Invalid time " + time);
      }
      return result;
    }

    private static string Format(DateTime? time) { return time?.ToString(DateFormat, CultureInfo.InvariantCulture); }

    private sealed class Account {
      public int Status;
      public decimal Balance;
      public decimal TotalPayIn;
      public decimal TotalPayOut;
      public decimal BonusPercent;
      public DateTime? ActivationTime;
      public DateTime? LastUsedTime;
    }

    private sealed class Operation {
      public int TransactionId;
      public DateTime Time;
      public int OperationType;
      public string CardNumber;
      public decimal Sum;
      public decimal Balance;
      public int SecondTransactionId;
      public string Terminal;
      public string Login;
      public string Location;
      public bool Undone;
    }

    private sealed class Authorization {
      public int AuthId;
      public string CardNumber;
      public bool Closed;
    }

    private sealed class Context {
      public Context(string terminal, PlastekSettings settings) {
        Terminal = terminal;
        Settings = settings;
      }

      public string Terminal { get; }
      public PlastekSettings Settings { get; }
    }

    private sealed class Refusal : Exception {
      public Refusal(int code, string message) : base(message) { Code = code; }

      public int Code { get; }
    }
  }

  /// <summary>Who asks the Plastek web service.</summary>
  public sealed class PlastekServiceIdentity {
    public PlastekServiceIdentity(string merchantId, string locationId, string terminalId, string login, string password, Uri uri) {
      MerchantId = merchantId;
      LocationId = locationId;
      TerminalId = terminalId;
      Login = login;
      Password = password;
      Uri = uri;
    }

    public string MerchantId { get; }
    public string LocationId { get; }
    public string TerminalId { get; }
    public string Login { get; }
    public string Password { get; }
    public Uri Uri { get; }
  }

  public sealed class PlastekCustomerCardInfo {
    public PlastekCustomerCardInfo(PlastekCardStatus cardStatus, double balance) {
      CardStatus = cardStatus;
      Balance = balance;
    }

    public PlastekCardStatus CardStatus { get; }
    public double Balance { get; }
  }

  public sealed class PlastekServiceException : Exception {
    public PlastekServiceException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }

    public int ErrorCode { get; }
  }

  /// <summary>The Plastek web service client: it reads card info from processing.</summary>
  public static class PlastekService {
    public static PlastekCustomerCardInfo GetCardInfo(PlastekServiceIdentity identity, string cardNumber) {
      return PlastekProcessing.Instance.GetCardInfo(cardNumber);
    }
  }

  public static class PlastekCardStatusExtensions {
    public static bool IsActive(this PlastekCardStatus status) { return status == PlastekCardStatus.STATUS_ACTIVE; }
  }
}
