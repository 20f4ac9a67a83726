/*
 * Tests for the Plastek screen, its settings-dialog steps and its card popup, driven through their
 * models and controllers. Typed input is set straight on the step's input model through the Type
 * helpers. Swipes and card rolls go through the shared CardProcessor, and what a step holds is
 * read back through Saved, which mimics the dialog saving on leave. A saved user without the
 * needed permission is contrasted with the host cashier.
 */
using System;
using System.Linq;
using Brarovo.Common.Plastek;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.CashServer.PaymentSystem.Plastek.View;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.CardParsers;
using Brarovo.CashServer.Services.RmsEntityRazorWrappers;
using Brarovo.Data;
using Brarovo.Front.Common.MessageBox;
using Brarovo.Front.Common.MVCFramework.ModelInterfaces.Settings;
using Brarovo.Front.Controllers;
using Brarovo.Front.Controllers.Core;
using Brarovo.Front.Model;
using Xunit;
using static Brarovo.CashServer.PaymentSystem.Plastek.Tests.Plastek;
using Texts = Brarovo.Front.Localization.Resources.PlastekLocalResources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Tests {
  public sealed class ScreenTests {
    /// <summary>
    /// Saved once for the whole class and used as the user who lacks the payment-system permission
    /// that the cashier has.
    /// </summary>
    private static readonly User Waiter = SavedUser("Boris", "2222");

    private static User SavedUser(string name, string pin) {
      var user = new User(name, pin);
      Server.ServerEntities.Save(user);
      return user;
    }

    /// <summary>The settings that the step saves into, as the settings dialog does on leaving it.</summary>
    private static PlastekReportSettings Saved(ISettingsStepModelBase step) {
      var settings = new PlastekReportSettings();
      step.Save(settings);
      return settings;
    }

    /// <summary>
    /// These casts fail the test if a step's input is not of the expected input-model type.
    /// </summary>
    private static void Type(object input, string digits) { ((DigitStringValueInputModel)input).StringValue = digits; }

    private static void Type(object input, decimal value) { ((DecimalValueInputModel)input).DecimalValue = value; }

    [Fact]
    public void EnteringThePlastekScreenNeedsPlastekAnOpenCashShiftAndThePermission() {
      var screen = new PlastekConfigPageState();
      ShiftOpen();
      // The screen opens only when the Plastek payment type exists, a user with the permission is
      // logged in and a cash shift is open. The blocks below remove one condition at a time and
      // restore it in finally.
      Assert.True(screen.BeforeEnter(null, false));

      Host.PlastekType.Deleted = true;
      try {
        // A missing payment type also prints the no-payment-type message, which Capture collects.
        Assert.Contains(Texts.PlastekNoPaymentType, Capture(() => Assert.False(screen.BeforeEnter(null, false))));
      } finally {
        Host.PlastekType.Deleted = false;
      }

      Server.Users.LogIn(Waiter);
      try {
        Assert.False(screen.BeforeEnter(null, false));
      } finally {
        Server.Users.LogIn(Host.Cashier);
      }

      ShiftClosed();
      Assert.False(screen.BeforeEnter(null, false));
    }

    [Fact]
    public void TheScreensCardOperationsRunTheirTaskAndPrintTheirCheque() {
      ShiftOpen();
      var number = Issue(100);
      var card = Swiped(number);
      var text = Capture(() => PlastekDriverHelper.GetCardInfo(card));
      Assert.Contains(Texts.TaskCardInfo, text);
      Assert.Contains(Texts.CardStatusActive, text);
      Assert.Matches(Texts.ChequeBalance + " +100.00", text);

      // A null cheque runs the task without printing one, so no Capture is needed around it.
      var payIn = PlastekDriverHelper.ExecuteTaskAndPrintCheque<PlastekPayInResult>(new PlastekPayInTask { Card = card.ConvertTo(), Sum = 20 }, null);
      text = Capture(() => PlastekDriverHelper.VoidTransaction(card, ((PlastekPayInResult)payIn).TransactionId));
      Assert.Contains("Voided transaction: " + ((PlastekPayInResult)payIn).TransactionId, text);
      // Voiding the 20 pay-in brings the balance back from 120 to the original 100, and the
      // journal records the card number.
      Assert.Equal(100, Balance(number));
      Assert.Contains(number, Server.FrontEvents.Journal.Last());

      // Locking works from a card that has only a number, while unlocking is done with the swiped
      // card.
      Capture(() => PlastekDriverHelper.LockCard(new PlastekCard(number)));
      Assert.Equal(PlastekCardStatus.STATUS_BLOCKED, PlastekProcessing.Instance.GetCardInfo(number).CardStatus);
      Assert.Contains(Texts.TaskUnlockCard, Capture(() => PlastekDriverHelper.UnlockCard(card)));
      Assert.Equal(PlastekCardStatus.STATUS_ACTIVE, PlastekProcessing.Instance.GetCardInfo(number).CardStatus);

      var newNumber = NewCardNumber();
      // Replacing moves the balance of 100 to the new card and leaves the old card in the replaced
      // status.
      Assert.Contains(Texts.TaskReplaceCard, Capture(() => PlastekDriverHelper.ReplaceCard(number, Swiped(newNumber))));
      Assert.Equal(100, Balance(newNumber));
      Assert.Equal(PlastekCardStatus.STATUS_REPLACED, PlastekProcessing.Instance.GetCardInfo(number).CardStatus);
    }

    [Fact]
    public void ThePlastekCardStepHasACardOnceTwelveDigitsAreTypedAndSavesIt() {
      var step = new PlastekCardSettingStepModel();
      // Eleven digits give no card. The card appears, and the step becomes valid, only at the card
      // number length of twelve.
      Type(step.InputValue, "12345678901");
      Assert.Null(step.PlastekCard);
      Assert.False(step.IsValid);

      Type(step.InputValue, "123456789012");
      Assert.True(step.IsValid);
      var settings = Saved(step);
      Assert.Equal("123456789012", settings.PlastekCard.Number);
      Assert.True(settings.PlastekCard.IsCardByNumber);
    }

    [Fact]
    public void TheCardNumberStepIsValidAtTwelveDigitsAndSavesTheNumber() {
      var step = new CardNumberSettingsStepModel();
      Type(step.InputValue, "1234");
      Assert.False(step.IsValid);
      Type(step.InputValue, "123456789012");
      Assert.True(step.IsValid);

      var settings = Saved(step);
      Assert.Equal("123456789012", settings.CardNumber);
    }

    [Fact]
    public void TheOperationNumberStepIsValidFromOneHundredThousand() {
      var step = new OperationNumberSettingsStepModel();
      // The operation number must be at least 100000, so 99999 is rejected.
      Type(step.InputValue, 99999m);
      Assert.False(step.IsValid);
      Type(step.InputValue, 100000m);
      Assert.True(step.IsValid);

      var settings = Saved(step);
      Assert.Equal(100000, settings.OperationNumber);
    }

    [Fact]
    public void TheMoneyStepTakesAPositiveMultipleOfTheSalePriceOrAnyPositiveSumWithoutAPrice() {
      // With a sale price of 100 the sum must be a positive multiple of it: 250 is rejected and
      // 300 accepted. With a price of 0, any sum above zero passes, such as 12.5, while 0 fails.
      var step = new MoneySettingsStepModel(100);
      Type(step.SumNumpadState, 250m);
      Assert.False(step.IsValid);
      Type(step.SumNumpadState, 300m);
      Assert.True(step.IsValid);

      var free = new MoneySettingsStepModel(0);
      Type(free.SumNumpadState, 0m);
      Assert.False(free.IsValid);
      Type(free.SumNumpadState, 12.5m);
      Assert.True(free.IsValid);

      // The step keeps the last valid sum typed, 300, and saves it as Amount.
      var settings = Saved(step);
      Assert.Equal(300, settings.Amount);
    }

    [Fact]
    public void TheEmployeeCardStepTakesAPinOfAnAllowedUserAndMarksAUserWithoutThePermission() {
      var step = new AuthCardSettingsStepModel(Permission.PAYMENT_SYSTEM_ADMINISTRATION);
      // Typing a PIN looks the user up. An unknown PIN gives no auth card; a known user without
      // the permission gets one, but the step stays invalid and NotEnoughPermissions is set.
      Type(step.InputValue, Host.Cashier.Pin);
      Assert.Same(Host.Cashier, step.AuthCard.User);
      Assert.True(step.IsValid);
      Assert.False(step.NotEnoughPermissions);
      Type(step.InputValue, "9");
      Assert.Null(step.AuthCard);
      Assert.False(step.IsValid);

      Type(step.InputValue, Waiter.Pin);
      Assert.False(step.IsValid);
      Assert.True(step.NotEnoughPermissions);

      // The step saves its auth card even while invalid, so the settings hold the waiter.
      var settings = Saved(step);
      Assert.Same(Waiter, settings.AuthCard.User);
    }

    [Fact]
    public void TheCardStepsTakeASwipedCardWhileEnteredOnly() {
      Host.CashPage.EndEditing();
      var step = new PlastekCardSettingStepModel();
      var controller = new PlastekCardStepController(step);
      // The controller reacts to swipes only between OnEnterStep and OnLeaveStep. A swipe sets the
      // card, whose Range is the first six digits, and a later swipe leaves the card as it was.
      controller.OnEnterStep();
      CardProcessor.Instance.Swipe(Track("123456789012"));
      Assert.Equal("123456", step.PlastekCard.Range);
      controller.OnLeaveStep();
      CardProcessor.Instance.Swipe(Track("210987654321"));
      Assert.Equal("123456789012", step.PlastekCard.Number);

      var auth = new AuthCardSettingsStepModel(Permission.PAYMENT_SYSTEM_ADMINISTRATION);
      var authController = new AuthCardStepController(auth);
      authController.OnEnterStep();
      // The same enter and leave rule holds for rolled employee cards in the auth step.
      CardProcessor.Instance.RollCard(new AuthCard(Host.Cashier), "auth");
      Assert.True(auth.IsValid);
      authController.OnLeaveStep();
      CardProcessor.Instance.RollCard(new AuthCard(Waiter), "auth");
      Assert.Same(Host.Cashier, auth.AuthCard.User);
    }

    [Fact]
    public void TheCardPopupClosesWithTheCardWhenTheValidatorAcceptsItAndStaysOpenOtherwise() {
      Host.CashPage.EndEditing();
      var accept = false;
      var popup = new Popup();
      var model = new PlastekCardViewModel(ModelFactoryBase.Instance.GetDigitStringValueInput(PlastekPluginContext.PlastekCardNumberLength), false);
      // The popup asks the validator about each card. A swiped card it rejects leaves the popup
      // open, and a typed number it accepts closes the popup with Ok and a card marked as entered
      // by number.
      var controller = new PlastekCardViewController(popup, model, card => accept, CardProcessor.Instance);
      CardProcessor.Instance.Swipe(Track("123456789012"));
      Assert.False(popup.IsClosed);

      accept = true;
      Type(model.InputValue, "210987654321");
      controller.SetCardAndCloseIfValid();
      Assert.Equal(DialogResult.Ok, popup.Result);
      Assert.Equal("210987654321", model.Card.Number);
      Assert.True(model.Card.IsCardByNumber);
      controller.Dispose();
    }

    [Fact]
    public void TheCardPopupsNumpadIsOnlyForADeliveryAndAUserAllowedToPayByCardNumber() {
      var input = ModelFactoryBase.Instance.GetDigitStringValueInput(12);
      // The numpad is enabled only when the second argument is true and the logged-in user is
      // allowed; for the waiter it stays disabled even with true.
      Assert.True(new PlastekCardViewModel(input, true).IsNumpadEnabled);
      Assert.False(new PlastekCardViewModel(input, false).IsNumpadEnabled);

      Server.Users.LogIn(Waiter);
      try {
        Assert.False(new PlastekCardViewModel(input, true).IsNumpadEnabled);
      } finally {
        Server.Users.LogIn(Host.Cashier);
      }
    }

    [Fact]
    public void ReportSettingsConvertToTemplateSettings() {
      var settings = new PlastekReportSettings {
        DateBegin = new DateTime(2026, 1, 1), DateEnd = new DateTime(2026, 1, 2), OperationNumber = 100123, Amount = 50, CardNumber = "123456789012"
      };
      // Each setting becomes a template entry under its property name, and the numbers come back
      // as decimals, such as 100123 becoming 100123m.
      var template = settings.ConvertToReportTemplateSettings(new WrapContext("en"));

      Assert.Equal(new DateTime(2026, 1, 1), template["DateBegin"]);
      Assert.Equal(100123m, template["OperationNumber"]);
      Assert.Equal(50m, template["Amount"]);
      Assert.Equal("123456789012", template["CardNumber"]);
    }
  }
}
