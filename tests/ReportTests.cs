/*
 * Tests for the Plastek reports against a running test server and processing, using the shared
 * helpers of the static Plastek test class. Each test opens a cash shift, issues or swipes cards,
 * and moves money through the driver helper. It then reads the report text that Capture returns,
 * or calls report objects directly. The verification tests run on a terminal ID of their own
 * inside a Plastek session, so that only that terminal's transactions are checked. The last tests
 * call plain helpers directly: verify-sum arithmetic, host date conversion, session-close printing
 * and report visibility.
 */
using System;
using System.Globalization;
using System.Linq;
using Brarovo.CashServer.Agent.Print;
using Brarovo.CashServer.Data;
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.PaymentSystem.Plastek.Reports;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.CashServer.Plastek;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.Data;
using Brarovo.Front.Model;
using Xunit;
using static Brarovo.CashServer.PaymentSystem.Plastek.Tests.Plastek;
using Texts = Brarovo.Front.Localization.Resources.PlastekLocalResources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Tests {
  public sealed class ReportTests {
    /// <summary>
    /// Looks the report up by ID and runs it inside Capture, so the result is the printed text. The
    /// assertion makes a report whose Run returns false fail the test.
    /// </summary>
    private static string Run(string reportId) {
      var text = Capture(() => Assert.True(Server.Reports.Run(Server.Reports.Get(reportId))));
      return text;
    }

    private static PlastekPayInResult PayIn(PlastekCard card, decimal sum) {
      // Assigned inside the Capture lambda because Capture is used for its printed text here; the
      // cast fails the test if the driver returns another result type.
      PlastekPayInResult result = null;
      Capture(() => result = (PlastekPayInResult)PlastekDriverHelper.ExecuteTaskAndPrintCheque(new PlastekPayInTask { Card = card.ConvertTo(), Sum = sum }, new PlastekPayInCheque(card.Number)));
      return result;
    }

    /// <summary>Runs the action on a terminal of its own, with its own Plastek session at processing.</summary>
    private static void OnNewTerminal(string terminalId, Action action) {
      ShiftOpen();
      // The terminal ID is global host state, so it is saved and restored in finally. Later tests
      // therefore see the original ID even if the action throws.
      var terminal = Host.TerminalSettings.TerminalId;
      Host.TerminalSettings.TerminalId = terminalId;
      try {
        int shiftId = 0;
        // The transaction ID of the opened session is kept because CloseSession needs it once the
        // action has run; if the action throws, the session is not closed.
        Capture(() => shiftId = ((PlastekOpenSessionResult)PlastekDriverHelper.OpenSession()).TransactionId);
        action();
        Capture(() => PlastekDriverHelper.CloseSession(shiftId));
      } finally {
        Host.TerminalSettings.TerminalId = terminal;
      }
    }

    [Fact]
    public void TheSessionReportsListAndCountThePayInAndPayOutWithSumsAndBalances() {
      ShiftOpen();
      // The card starts at 100, so the expected balances are 100 + 50 = 150 after the pay-in and
      // 150 − 30 = 120 after the pay-out.
      var number = Issue(100);
      var card = Swiped(number);
      var payIn = PayIn(card, 50).TransactionId;
      int payOut = 0;
      Capture(() => payOut = ((PlastekPayOutResult)PlastekDriverHelper.ExecuteTaskAndPrintCheque(new PlastekPayOutTask { Card = card.ConvertTo(), Sum = 30 }, new PlastekPayOutCheque(number, null))).TransactionId);

      var text = Run("PLASTEK_OPERATIONS_SESSION_REPORT");
      // Lines are trimmed because the printed layout pads them, and the lookups below compare
      // whole lines.
      var lines = text.Split('\n').Select(l => l.Trim()).ToList();
      // Each operation is printed as a "<card number> <transaction ID>" line. It follows a line
      // ending in the task name and is followed by its Sum and Balance lines, which the offsets
      // −1, +1 and +2 rely on.
      var payInLine = lines.IndexOf(number + " " + payIn);
      Assert.Equal(new[] { "Sum: 50.00", "Balance: 150.00" }, lines.Skip(payInLine + 1).Take(2));
      Assert.EndsWith(Texts.TaskPayIn, lines[payInLine - 1]);
      var payOutLine = lines.IndexOf(number + " " + payOut);
      Assert.Equal(new[] { "Sum: 30.00", "Balance: 120.00" }, lines.Skip(payOutLine + 1).Take(2));
      Assert.EndsWith(Texts.TaskPayOut, lines[payOutLine - 1]);
      Assert.Contains(lines, l => l.StartsWith("Operations: "));

      text = Run("PLASTEK_SUMMARY_SESSION_REPORT");
      // The summary report prints each task name, then spaces, then a count.
      Assert.Matches(Texts.TaskPayIn + " +\\d+", text);
      Assert.Matches(Texts.TaskPayOut + " +\\d+", text);
    }

    [Fact]
    public void ThePeriodAndCardReportsTakeTheirIntervalAndCardFromTheirSettings() {
      ShiftOpen();
      var number = Issue(100);
      var card = Swiped(number);
      // The interval runs from one second before the pay-in to one second after it, so the pay-in
      // falls inside the reported period.
      var begin = DateTime.Now.AddSeconds(-1);
      var payIn = PayIn(card, 70).TransactionId;
      var settings = new PlastekReportSettings { DateBegin = begin, DateEnd = DateTime.Now.AddSeconds(1), PlastekCard = card };

      var operations = Server.Reports.Get("PLASTEK_OPERATIONS_REPORT");
      ((PlastekOperationsReport)operations).Settings = settings;
      operations.Calculate();
      Assert.Contains(number + " " + payIn, string.Join("\n", PrintManager.Render(operations.GetMarkup())));

      var cardReport = PlastekReports.CardReport;
      ((PlastekCardReport)cardReport).Settings = settings;
      cardReport.Calculate();
      var lines = PrintManager.Render(cardReport.GetMarkup()).ToList();
      // In the card report the operation line carries the terminal and the transaction ID; the
      // line above it and the Sum and Balance lines below it are checked by offset. Starting from
      // 100, the balance is 100 + 70 = 170.
      var terminalLine = lines.IndexOf("T-0001 front1 " + payIn);
      Assert.Equal("Cafe 1", lines[terminalLine - 1]);
      Assert.Equal("Sum: 70.00", lines[terminalLine + 1]);
      Assert.Equal("Balance: 170.00", lines[terminalLine + 2]);
    }

    [Fact]
    public void VerificationOfTheDaysPaymentsFindsNoProblemsAndMarksThemVerified() {
      OnNewTerminal("T-V1", () => {
        // Three flows on one card: a 200 card payment that is closed and then reversed, a new card
        // activated at 500, and a 300 top-up of the first card. Each flow should show up in the
        // verify report as a matching pair of sums.
        var number = Issue(1000);
        var order = NewOrder(200);
        // The payment item is created through the external payment type of the Plastek payment
        // system and then given the swiped card.
        var item = (PlastekPaymentItem)NonCashPaymentType.GetExternalPaymentType(Host.PaymentSystem.Name).CreatePaymentItem(Guid.NewGuid(), Host.PlastekType);
        item.Card = Swiped(number);
        Capture(() => Host.CashPage.Add(order, item, 200));
        Capture(() => Host.CashPage.Close(order, Host.Cash));
        Capture(() => Host.CashPage.Storno(order));

        var sold = NewOrder(0);
        sold.Items.Add(new OrderItem(Guid.NewGuid(), Host.PaymentSystem.ActivationProducts[0], Host.PaymentSystem, new PlastekActivationData(Swiped(NewCardNumber()))) { FixedPrice = 500 });
        sold.Items.Add(new OrderItem(Guid.NewGuid(), Host.PaymentSystem.ReplenishProduct, Host.PaymentSystem, new PlastekReplenishmentData(Swiped(number))) { FixedPrice = 300 });
        Capture(() => Host.CashPage.Close(sold, Host.Cash));

        var text = Run("PLASTEK_VERIFY_REPORT");
        Assert.Contains(Texts.ChequeNoProblems, text);
        Assert.Contains(string.Format(Texts.ChequeActivationSumHostPattern, "500.00"), text);
        Assert.Contains(string.Format(Texts.ChequePayInSumHostPattern, "300.00"), text);
        Assert.Contains(string.Format(Texts.ChequePayOutSumTerminalPattern, "200.00"), text);
        Assert.Contains(string.Format(Texts.ChequeVoidSumTerminalPattern, "200.00"), text);
        Assert.Contains(string.Format(Texts.ChequeVoidSumHostPattern, "200.00"), text);
        // A verify run with no problems marks every one of the terminal's transactions as
        // verified.
        Assert.All(ServiceClientFactory.FrontUpdateService.GetPlastekTransactionsForVerify("T-V1").CallSync(), t => Assert.True(t.Verified));

        // Already verified transactions are left out of a second run, so it reports no problems
        // and a host pay-out sum of 0.00.
        text = Run("PLASTEK_VERIFY_REPORT");
        Assert.Contains(Texts.ChequeNoProblems, text);
        Assert.Contains(string.Format(Texts.ChequePayOutSumHostPattern, "0.00"), text);
      });
    }

    [Fact]
    public void VerificationListsOperationsWithoutTransactionsAndTransactionsWithoutOperations() {
      OnNewTerminal("T-V2", () => {
        var number = Issue(100);
        var card = Swiped(number);
        var payIn = PayIn(card, 40);
        // The orphan is a replenishment of 70 saved only on the local side, so processing has no
        // operation that matches it. It is completed with ID 99 and the pay-in's operation time,
        // so it is dated alongside the real pay-in.
        var orphan = new PlastekCardTransaction(DateTime.Now, Host.PaymentSystem, CardTransactionType.REPLENISHMENT, null, 70, card, "T-V2");
        orphan.SetCompleted(payIn.OperationTime, 99);
        Server.FrontEntities.Save(orphan);

        var lines = Run("PLASTEK_VERIFY_REPORT").Split('\n').Select(l => l.Trim()).ToList();
        Assert.Contains(Texts.ChequeProblems, lines);
        // The asserted −30.00 fits the real pay-in of 40 on one side minus the orphan's 70 on the
        // other, in the operations-minus-transactions order used by Subtract.
        Assert.Contains(string.Format(Texts.ChequePayInProblemsPattern, "-30.00"), lines);
        var terminalProblems = lines.IndexOf(Texts.ChequeTerminalProblems);
        // Each problem list starts with its heading and one more line; its first entry is two
        // lines below the heading, as "<card number> <transaction ID>".
        Assert.Equal(number + " 99", lines[terminalProblems + 2]);
        var hostProblems = lines.IndexOf(Texts.ChequeHostProblems);
        Assert.Equal(number + " " + payIn.TransactionId, lines[hostProblems + 2]);
      });
    }

    [Fact]
    public void WithoutDatedTransactionsTheVerificationErrorChequeNamesTheTerminal() {
      OnNewTerminal("T-V3", () => {
        // A fresh terminal with no transactions: the verify action of the configuration page
        // prints an error cheque that names the terminal instead of a report.
        var text = Capture(new Brarovo.CashServer.PaymentSystem.Plastek.View.PlastekConfigurationPageController(Host.CashRegister).Verify);
        Assert.Contains(Texts.NoUnverifiedTransactions, text);
        Assert.Contains(string.Format(Texts.ChequeInfoTerminalPattern, "T-V3"), text);
      });
    }

    [Fact]
    public void VerifySumsAddTransactionsByTypeAndOperationsByCodeAndSubtract() {
      var card = new PlastekCard("123456789012");
      var sum = PlastekVerifySumHelper.GetEmpty();
      // Six transaction types of 10 each produce 10, 10, 10 and 20, which is 50 of the 60 in
      // total. So two of the types add to the void sum, and one type adds to none of the four
      // sums.
      foreach (var type in new[] { CardTransactionType.Add, CardTransactionType.Remove, CardTransactionType.InitializeBalance, CardTransactionType.ReturnSalesDocument, CardTransactionType.CancelOrder, CardTransactionType.Lock_Card }) {
        sum.Add(new PlastekCardTransaction(DateTime.Now, null, type, null, 10, card, "T"));
      }
      Assert.Equal(new decimal?[] { 10, 10, 10, 20 }, new[] { sum.ActivationSum, sum.PayOutSum, sum.PayInSum, sum.VoidSum });

      var items = PlastekVerifySumHelper.GetEmpty();
      foreach (var code in new[] { 1, 2, 3, 46, 23 }) {
        // Five operations of 4 each produce 4 in every sum, which is 16 of the 20 in total, so one
        // of the five codes is not counted.
        items.Add(new PlastekOperationsReportItem(1, "", "", "", code, "", 4, 0, 0));
      }
      Assert.Equal(new decimal?[] { 4, 4, 4, 4 }, new[] { items.ActivationSum, items.PayOutSum, items.PayInSum, items.VoidSum });

      // Subtract takes the argument from the receiver for each sum: 4 − 10 = −6 and 4 − 20 = −16.
      var difference = items.Subtract(sum);
      Assert.Equal(new decimal?[] { -6, -6, -6, -16 }, new[] { difference.ActivationSum, difference.PayOutSum, difference.PayInSum, difference.VoidSum });
    }

    [Fact]
    public void VerificationPrintsOnASessionCloseWhenNoOtherSessionOfTheBusinessDayIsOpen() {
      var report = PlastekReports.VerifyReport;
      var closing = new CashRegister("Closing");
      var other = new CashRegister("Other");
      var day = new DateTime(2020, 3, 10);
      var closingSession = new CafeSession(closing, day.AddHours(7));
      // The session that opened at 5:59 on another register does not stop printing, but the one
      // from 6:30 below does. So the business day of the 7:00 closing session begins after 5:59
      // and no later than 6:30.
      var previousDay = new CafeSession(other, day.AddHours(5).AddMinutes(59));
      ShiftOpen();
      Server.FrontEntities.Save(closingSession);
      Server.FrontEntities.Save(previousDay);
      try {
        Assert.True(report.PrintOnSessionClose(closing));

        var sameDay = new CafeSession(other, day.AddHours(6).AddMinutes(30));
        Server.FrontEntities.Save(sameDay);
        Assert.False(report.PrintOnSessionClose(closing));
        Server.FrontEntities.Delete(sameDay);

        // Without the Plastek payment type nothing is printed on session close, even when no other
        // session is open.
        Host.PlastekType.Deleted = true;
        Assert.False(report.PrintOnSessionClose(closing));
      } finally {
        Host.PlastekType.Deleted = false;
        Server.FrontEntities.Delete(closingSession);
        Server.FrontEntities.Delete(previousDay);
      }
    }

    [Fact]
    public void HostDatesAreParsedAndFormattedInUtc() {
      // The host string is read as UTC and returned as a local time. Converting it back to UTC
      // gives the same clock values, and ToHostDate formats it back to the same string.
      var local = PlastekDriverHelper.ParseHostDate("2026-01-02 03:04:05");
      Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), local.Value.ToUniversalTime());
      Assert.Equal("2026-01-02 03:04:05", PlastekDriverHelper.ToHostDate(local.Value));
      Assert.Equal(local.Value.ToString(PlastekDriverHelper.DateFormat, CultureInfo.InvariantCulture), PlastekDriverHelper.ConvertHostDate("2026-01-02 03:04:05"));
      // A string that is not in the host format gives null when parsed, and ConvertHostDate
      // returns it unchanged.
      Assert.Null(PlastekDriverHelper.ParseHostDate("02.01.2026"));
      Assert.Equal("02.01.2026", PlastekDriverHelper.ConvertHostDate("02.01.2026"));
    }

    [Fact]
    public void PlastekReportsAreHiddenOnAWaiterStationAndWithoutPlastekAndTheSessionAndVerifyReportsAreNeverListed() {
      // Only the card, operations and summary reports are listed, in that order. The session and
      // verify reports exist but are never visible.
      Assert.Equal(new IReport[] { PlastekReports.CardReport, PlastekReports.OperationsReport, PlastekReports.SummaryReport }, PlastekReports.VisibleReports);
      Assert.All(PlastekReports.VisibleReports, r => Assert.True(r.IsReportVisible));
      Assert.False(PlastekReports.OperationsSessionReport.IsReportVisible);
      Assert.False(PlastekReports.SummarySessionReport.IsReportVisible);
      Assert.False(PlastekReports.VerifyReport.IsReportVisible);

      ModelFactoryBase.Instance.GroupSettings.IsWaiterStation = true;
      Assert.False(PlastekReports.CardReport.IsReportVisible);
      ModelFactoryBase.Instance.GroupSettings.IsWaiterStation = false;

      Host.PlastekType.Deleted = true;
      Assert.False(PlastekReports.OperationsReport.IsReportVisible);
      Host.PlastekType.Deleted = false;
    }
  }
}
