// Stands in for the host (Brarovo): the data contracts shared by the front, the agent and the back office.
using System;
using System.Collections.Generic;

namespace Brarovo.Data {
  public class AgentPostResult {
    public bool Success { get; set; }
    public string Message { get; set; }
  }

  public sealed class AgentErrorResult : AgentPostResult {
    public string Details { get; set; }
    public int NCode { get; set; }
  }

  public enum TransactionType { CASH, CARD, NDS_SALES }

  /// <summary>The host's general card transaction types; the Plastek names are aliases of the general ones.</summary>
  public enum CardTransactionType {
    Add,
    Remove,
    InitializeBalance,
    UtilizationSum,
    ReturnSalesDocument,
    Order,
    CancelOrder,
    DisbursementCounterpartyAccount,
    MoneyTransferBetweenPersonalAccounts,
    ConfirmAuthorization,
    Activate_Card = Add,
    REPLENISHMENT = InitializeBalance,
    VOID_REPLENISHMENT = CancelOrder,
    Lock_Card = UtilizationSum,
    Authorization = DisbursementCounterpartyAccount,
    VoidAuthorization = MoneyTransferBetweenPersonalAccounts
  }

  public enum Permission { PAYMENT_SYSTEM_ADMINISTRATION, CAN_DEPOSIT_PAYMENT_BY_CARD_NUMBER }

  public sealed class PlastekCardStatus {
    public static readonly PlastekCardStatus STATUS_NOT_REGISTERED = new PlastekCardStatus(0);
    public static readonly PlastekCardStatus STATUS_ACTIVE = new PlastekCardStatus(1);
    public static readonly PlastekCardStatus STATUS_STOPPED = new PlastekCardStatus(2);
    public static readonly PlastekCardStatus STATUS_CANCELED = new PlastekCardStatus(3);
    public static readonly PlastekCardStatus STATUS_REPLACED = new PlastekCardStatus(4);
    public static readonly PlastekCardStatus STATUS_OBSOLETE = new PlastekCardStatus(5);
    public static readonly PlastekCardStatus STATUS_BLOCKED = new PlastekCardStatus(6);
    public static readonly PlastekCardStatus STATUS_AUTHORIZED = new PlastekCardStatus(7);

    public static readonly PlastekCardStatus[] VALUES = {
      STATUS_NOT_REGISTERED, STATUS_ACTIVE, STATUS_STOPPED, STATUS_CANCELED, STATUS_REPLACED, STATUS_OBSOLETE, STATUS_BLOCKED, STATUS_AUTHORIZED
    };

    private PlastekCardStatus(int value) { Value = value; }

    public int Value { get; }
  }

  /// <summary>The card as Plastek tasks carry it.</summary>
  public sealed class PlastekCardData {
    public string Number { get; set; }
    public string Pin { get; set; }
  }

  /// <summary>Terminal settings of a point of sale (back-office data).</summary>
  public sealed class PlastekTerminalSettings {
    public string TerminalId { get; set; }
    public bool Standalone { get; set; }
  }

  /// <summary>Settings of the agent's Plastek device (back-office data).</summary>
  public sealed class PlastekSettings {
    public string Uri { get; set; }
    public string MerchantId { get; set; }
    public string LocationId { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }
  }

  public sealed class AgentDeviceInfo {
    public Guid? Id { get; set; }
    public object Settings { get; set; }
  }

  public sealed class AgentDevicesList {
    public List<AgentDeviceInfo> AgentDevices { get; } = new List<AgentDeviceInfo>();
  }

  /// <summary>A Plastek card transaction as the back office keeps it.</summary>
  public sealed class PlastekCardTransaction {
    public Guid Id { get; set; }
    public DateTime Date { get; set; }
    public CardTransactionType Type { get; set; }
    public decimal? Sum { get; set; }
    public PlastekCardData PlastekCard { get; set; }
    public int? PlastekTransactionId { get; set; }
    public string OperationTime { get; set; }
    public string TerminalId { get; set; }
    public Guid? SessionId { get; set; }
    public bool Verified { get; set; }
  }

  public sealed class PlastekVerifySum {
    public PlastekVerifySum(decimal? payOutSum, decimal? payInSum, decimal? activationSum, decimal? voidSum) {
      PayOutSum = payOutSum;
      PayInSum = payInSum;
      ActivationSum = activationSum;
      VoidSum = voidSum;
    }

    public decimal? PayOutSum { get; set; }
    public decimal? PayInSum { get; set; }
    public decimal? ActivationSum { get; set; }
    public decimal? VoidSum { get; set; }
  }

  // Tasks
  public abstract class PlastekTask {
    public Guid Id { get; set; }
    public Guid DeviceId { get; set; }
    public PlastekTerminalSettings TerminalSettings { get; set; }
  }

  public abstract class PlastekCardTask : PlastekTask {
    public PlastekCardData Card { get; set; }
  }

  public sealed class PlastekOpenSessionTask : PlastekTask { }
  public sealed class PlastekCloseSessionTask : PlastekTask { public int ShiftId { get; set; } }
  public sealed class PlastekActivateCardTask : PlastekCardTask { public decimal Sum { get; set; } }
  public sealed class PlastekLockCardTask : PlastekCardTask { }
  public sealed class PlastekUnlockCardTask : PlastekCardTask { }
  public sealed class PlastekCardInfoTask : PlastekCardTask { }
  public sealed class PlastekPayInTask : PlastekCardTask { public decimal Sum { get; set; } }
  public sealed class PlastekPayOutTask : PlastekCardTask { public decimal Sum { get; set; } }
  public sealed class PlastekActivateBonusTask : PlastekCardTask { public decimal Sum { get; set; } }
  public sealed class PlastekPayInBonusTask : PlastekCardTask { public decimal Sum { get; set; } }
  public sealed class PlastekVoidTransactionTask : PlastekCardTask { public int VoidedTransactionId { get; set; } }

  public sealed class PlastekReturnPaymentTask : PlastekCardTask {
    public int ReturnedTransactionId { get; set; }
    public decimal Sum { get; set; }
  }

  public sealed class PlastekReplaceCardTask : PlastekTask {
    public string CardNumber { get; set; }
    public PlastekCardData NewCard { get; set; }
  }

  public sealed class PlastekAuthorizationTask : PlastekTask {
    public string CardNumber { get; set; }
    public decimal Sum { get; set; }
    public decimal SumAdd { get; set; }
  }

  public sealed class PlastekConfirmAuthorizationTask : PlastekTask {
    public string CardNumber { get; set; }
    public decimal Sum { get; set; }
    public decimal SumAdd { get; set; }
    public int AuthId { get; set; }
  }

  public sealed class PlastekVoidAuthorizationTask : PlastekTask {
    public string CardNumber { get; set; }
    public int AuthId { get; set; }
  }

  public class PlastekOperationsReportTask : PlastekTask {
    public string StartTime { get; set; }
    public string EndTime { get; set; }
  }

  public sealed class PlastekSummaryReportTask : PlastekOperationsReportTask { }
  public sealed class PlastekCardReportTask : PlastekOperationsReportTask { public string CardNumber { get; set; } }

  // Results
  public abstract class PlastekTaskResult : AgentPostResult {
    public string TerminalId { get; set; }
    public string Login { get; set; }
  }

  public class PlastekOperationTaskResult : PlastekTaskResult {
    public int TransactionId { get; set; }
    public string OperationTime { get; set; }
  }

  public sealed class PlastekOpenSessionResult : PlastekOperationTaskResult { }
  public sealed class PlastekCloseSessionResult : PlastekOperationTaskResult { public int ShiftId { get; set; } }
  public sealed class PlastekLockCardResult : PlastekOperationTaskResult { }
  public sealed class PlastekUnlockCardResult : PlastekOperationTaskResult { }
  public sealed class PlastekReplaceCardResult : PlastekOperationTaskResult { }
  public sealed class PlastekConfirmAuthorizationResult : PlastekOperationTaskResult { }

  public sealed class PlastekActivateCardResult : PlastekOperationTaskResult {
    public decimal? Sum { get; set; }
    public decimal? Balance { get; set; }
  }

  public sealed class PlastekActivateBonusResult : PlastekOperationTaskResult {
    public decimal? Sum { get; set; }
    public decimal? Balance { get; set; }
    public decimal? BonusPercent { get; set; }
    public decimal? Bonus { get; set; }
  }

  public sealed class PlastekPayInResult : PlastekOperationTaskResult {
    public decimal? Sum { get; set; }
    public decimal? Balance { get; set; }
    public decimal? TotalBalance { get; set; }
  }

  public sealed class PlastekPayInBonusResult : PlastekOperationTaskResult {
    public decimal? Sum { get; set; }
    public decimal? Balance { get; set; }
    public decimal? TotalBalance { get; set; }
    public decimal? Bonus { get; set; }
  }

  public sealed class PlastekPayOutResult : PlastekOperationTaskResult {
    public decimal? Sum { get; set; }
    public decimal? Balance { get; set; }
    public decimal? TotalPayment { get; set; }
    public decimal? Bonus { get; set; }
    public int BonusId { get; set; }
  }

  public sealed class PlastekVoidTransactionResult : PlastekOperationTaskResult {
    public decimal? Balance { get; set; }
    public int VoidedTransactionId { get; set; }
  }

  public sealed class PlastekReturnPaymentResult : PlastekOperationTaskResult {
    public decimal? Balance { get; set; }
    public int ReturnedTransactionId { get; set; }
  }

  public sealed class PlastekAuthorizationResult : PlastekOperationTaskResult {
    public int AuthId { get; set; }
    public decimal? Balance { get; set; }
  }

  public sealed class PlastekCardInfoResult : PlastekOperationTaskResult {
    public int Status { get; set; }
    public decimal? Balance { get; set; }
    public decimal? TotalBalance { get; set; }
    public decimal? TotalPayment { get; set; }
    public decimal? BonusPercent { get; set; }
    public string ActivationTime { get; set; }
    public string LastUsedTime { get; set; }
    public string ExpirationTime { get; set; }
  }

  public abstract class PlastekReportTaskResult : PlastekTaskResult {
    public string StartTime { get; set; }
    public string EndTime { get; set; }
  }

  public sealed class PlastekOperationsReportItem {
    public PlastekOperationsReportItem(int transactionId, string operationTime, string cardNumber, string cardType, int operationType,
      string operationName, decimal sum, decimal balance, int secondTransactionId) {
      TransactionId = transactionId;
      OperationTime = operationTime;
      CardNumber = cardNumber;
      CardType = cardType;
      OperationType = operationType;
      OperationName = operationName;
      Sum = sum;
      Balance = balance;
      SecondTransactionId = secondTransactionId;
    }

    public int TransactionId { get; }
    public string OperationTime { get; }
    public string CardNumber { get; }
    public string CardType { get; }
    public int OperationType { get; set; }
    public string OperationName { get; }
    public decimal? Sum { get; }
    public decimal? Balance { get; }
    public int SecondTransactionId { get; }
  }

  public sealed class PlastekOperationsReportResult : PlastekReportTaskResult {
    public string MerchantId { get; set; }
    public string LocationId { get; set; }
    public List<PlastekOperationsReportItem> Report { get; } = new List<PlastekOperationsReportItem>();
  }

  public sealed class PlastekSummaryReportItem {
    public int OperationType { get; set; }
    public int Count { get; set; }
    public decimal? Sum { get; set; }
  }

  public sealed class PlastekSummaryReportResult : PlastekReportTaskResult {
    public List<PlastekSummaryReportItem> Report { get; } = new List<PlastekSummaryReportItem>();
  }

  public sealed class PlastekCardReportItem {
    public int TransactionId { get; set; }
    public string OperationTime { get; set; }
    public int OperationType { get; set; }
    public string LocationName { get; set; }
    public string TerminalId { get; set; }
    public string Login { get; set; }
    public decimal? Sum { get; set; }
    public decimal? Balance { get; set; }
  }

  public sealed class PlastekCardReportResult : PlastekReportTaskResult {
    public List<PlastekCardReportItem> Report { get; } = new List<PlastekCardReportItem>();
  }

  public sealed class PlastekVerifyResult : PlastekReportTaskResult {
    public PlastekVerifySum TransactionsSum { get; set; }
    public PlastekVerifySum ItemsSum { get; set; }
    public string MerchantId { get; set; }
    public string LocationId { get; set; }
    public List<PlastekCardTransaction> ProblemTransactions { get; } = new List<PlastekCardTransaction>();
    public List<PlastekOperationsReportItem> ProblemItems { get; } = new List<PlastekOperationsReportItem>();
  }
}
