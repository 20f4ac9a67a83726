using System.Linq;
using Brarovo.CashServer.PaymentSystem.Plastek.Cheque;
using Brarovo.CashServer.PaymentSystem.Plastek.View;
using Brarovo.CashServer.Agent.Print;
using Brarovo.Common.Plastek;
using Brarovo.Data;
using Xunit;
using static Brarovo.CashServer.PaymentSystem.Plastek.Tests.Plastek;
using Texts = Brarovo.Front.Localization.Resources.PlastekLocalResources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Tests {
  public sealed class SessionTests {
    [Fact]
    public void TheCashShiftOpensAndClosesThePlastekSession() {
      // Starting from a closed shift, so "shift open" must open a new session.
      ShiftClosed();

      var opened = Capture(() => Host.Run("shift open"));
      var session = PlastekSessionManager.Instance.CurrentSession;
      Assert.True(session.IsOpened);
      Assert.Contains("Open session", opened);
      Assert.Contains("Session: " + session.ShiftId, opened);
      Assert.Contains(session, Server.FrontEntities.GetAll<PlastekSession>());

      var closed = Capture(() => Host.Run("shift close"));
      Assert.Contains("Close session", closed);
      Assert.Contains("Session: " + session.ShiftId, closed);
      Assert.Null(PlastekSessionManager.Instance.CurrentSession);
      // Closing deletes the saved session.
      Assert.Empty(Server.FrontEntities.GetAll<PlastekSession>());

      Capture(() => Host.Run("shift open"));
      // Each opening gets a new shift id.
      Assert.NotEqual(session.ShiftId, PlastekSessionManager.Instance.CurrentSession.ShiftId);
    }

    [Fact]
    public void WhenProcessingRefusesTheSessionStaysNewAndTheFailureChequePrints() {
      ShiftClosed();
      var shiftId = 0;
      // A session already held at processing makes the shift's own open attempt fail.
      Capture(() => shiftId = ((PlastekOpenSessionResult)PlastekDriverHelper.OpenSession()).TransactionId);

      var text = Capture(() => Host.Run("shift open"));
      Assert.Contains("The Plastek session is already open on terminal T-0001", text);
      Assert.Contains("Plastek terminal: T-0001", text);
      Assert.Contains("Plastek login: front1", text);
      Assert.Contains(Texts.ChequeOperationFailed, text);
      Assert.True(PlastekSessionManager.Instance.CurrentSession.IsNew);

      // Closing it afterwards lets later tests open a session again.
      Capture(() => PlastekDriverHelper.CloseSession(shiftId));
      ShiftClosed();
    }

    [Fact]
    public void AMappingWithoutTheDeviceLeavesPlastekNotInstalledAndAShiftOpensNoSession() {
      ShiftClosed();
      // Without the device mapped to this point of sale, Plastek counts as not installed.
      Host.Mapping.PointToDevice.Remove(Host.PointOfSale);
      Server.ServerEntities.Save(Host.Mapping);
      try {
        Assert.Equal(Texts.PlastekNotInstalled, PlastekConfigurationManager.Instance.PlastekInstalledErrorMessage);
        Capture(() => Host.Run("shift open"));
        Assert.Null(PlastekSessionManager.Instance.CurrentSession);
      } finally {
        // Restored and saved in the finally block, so later tests find Plastek installed.
        Host.Mapping.PointToDevice[Host.PointOfSale] = Host.Device;
        Server.ServerEntities.Save(Host.Mapping);
        ShiftClosed();
      }
    }

    [Fact]
    public void TheInstallationErrorNamesWhatIsMissing() {
      // Each cause is undone right after its check, so the final check sees a full installation.
      Host.Device.Deleted = true;
      Assert.Equal(Texts.PlastekDeviceDelited, PlastekConfigurationManager.Instance.PlastekInstalledErrorMessage);
      Host.Device.Deleted = false;

      Host.TerminalSettings.Standalone = false;
      Assert.Equal(Texts.PlastekNotStandalone, PlastekConfigurationManager.Instance.PlastekInstalledErrorMessage);
      Host.TerminalSettings.Standalone = true;

      Host.PlastekType.Deleted = true;
      Assert.Equal(Texts.PlastekNoPaymentType, PlastekConfigurationManager.Instance.PlastekInstalledErrorMessage);
      Host.PlastekType.Deleted = false;

      Assert.True(PlastekConfigurationManager.Instance.IsPlastekInstalled);
    }

    [Fact]
    public void TheScreensSessionButtonsWarnWhenTheSessionIsAlreadyOpenOrClosed() {
      ShiftOpen();

      // With the shift open, the session is already open; closing it then makes a second close
      // warn.
      Assert.Contains(Texts.SessionAlreadyOpen, Capture(PlastekConfigurationPageController.OpenSession));
      Assert.Contains("Close session", Capture(PlastekConfigurationPageController.CloseSession));
      Assert.Null(PlastekSessionManager.Instance.CurrentSession);
      Assert.Contains(Texts.SessionAlreadyClosed, Capture(PlastekConfigurationPageController.CloseSession));
      Assert.Contains("Open session", Capture(PlastekConfigurationPageController.OpenSession));
      Assert.True(PlastekSessionManager.Instance.CurrentSession.IsOpened);
    }

    [Fact]
    public void AFailureChequeReadsTheTerminalAndLoginFromTheDetails() {
      var cheque = new PlastekOperationsReportCheque();
      // The details carry "message@terminal|login".
      cheque.TaskFailed(new AgentErrorResult { Success = false, Message = "Refused here", Details = "Refused here@T-9|login9" });
      var text = string.Join("\n", PrintManager.Render(cheque.GetMarkup()));

      Assert.Contains("Refused here", text);
      Assert.Contains("Plastek terminal: T-9", text);
      Assert.Contains("Plastek login: login9", text);
      Assert.Contains(Texts.ChequeOperationFailed, text);

      var withoutTerminal = new PlastekOperationsReportCheque();
      withoutTerminal.TaskFailed(new AgentErrorResult { Success = false, Message = "Refused here", Details = "Refused here" });
      // Without '@' in the details, the cheque prints nothing.
      Assert.Empty(withoutTerminal.GetMarkup().Nodes());
    }
  }
}
